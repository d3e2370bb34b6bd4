/*
 * A TextReader over the whole text of a file, loaded into memory at construction with the encoding
 * FileHelper detects. It exposes a character index that callers can read and reset for
 * backtracking.
 */
using System;
using System.IO;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers.Files.Readers
{
    public class StringStreamReader : TextReader
    {
        public bool EndOfStream
        {
            get { return _pos >= _string.Length; }
        }
        private string _string;
        private int _pos;
        public StringStreamReader (string filepath)
        {
            _string = File.ReadAllText (filepath, FileHelper.Try2DetermineEncoding (filepath));

        }
        
        public override int Peek ()
        {
            if (_pos >= _string.Length)
                return -1;
            return _string[_pos];
        }
        
        /// <summary>
        /// Read returns the Peek value and advances only while inside the string, so at the end it
        /// keeps returning -1.
        /// </summary>
        public override int Read ()
        {
            var res = Peek ();
            if (_pos < _string.Length)
                _pos ++;
            return res;
        }
        
        public int GetPosition ()
        {
            return _pos;
        }
        
        /// <summary>
        /// With a length of 10, SetPosition(-3) gives 0 and SetPosition(25) gives 10, which makes
        /// EndOfStream true.
        /// </summary>
        public void SetPosition (int position)
        {
            //ensure that the position stay within the range
            _pos = Math.Min(Math.Max (0, position), _string.Length);
        }
    }
}

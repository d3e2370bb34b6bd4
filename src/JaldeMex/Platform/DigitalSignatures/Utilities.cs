/*
 * Loads XML from a string, a file path or a stream through one reader that refuses DTDs and
 * resolves no external resources, and runs an action after a delay. All three loaders wrap their
 * input in a StreamReader and pass it to ReadFromStream, which parses it into a new XmlDocument.
 * ContinueAfterDelay starts a task that a one-shot timer completes and queues the action as its
 * continuation without waiting for it.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace JaldeMex.Platform.DigitalSignatures
{
    public static class Utilities
    {
        public static XmlDocument LoadXmlStringInSecureWay(string xmlString)
        {
            if (xmlString == null)
            {
                throw new ArgumentNullException("xmlString");
            }

            // The string is encoded to UTF-8 so that it can take the same StreamReader path as the
            // other inputs, and the reader decodes it back to the same text.
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(xmlString)))
            using (StreamReader sr = new StreamReader(stream))
            {
                return ReadFromStream(sr);
            }
        }

        public static XmlDocument LoadXmlDocInSecureWay(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            using (StreamReader sr = new StreamReader(path))
            {
                return ReadFromStream(sr);
            }
        } 

        public static XmlDocument LoadXmlDocInSecureWay(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            // Disposing the StreamReader also closes the caller's stream, so that stream can't be
            // read again after this call.
            using (StreamReader sr = new StreamReader(stream))
            {
                return ReadFromStream(sr);
            }
        }

        private static XmlDocument ReadFromStream(StreamReader sr)
        {
            if (sr == null)
            {
                throw new ArgumentNullException("sr");
            }

            XmlReaderSettings sets = new XmlReaderSettings();
            // Prohibit makes parsing throw on any DOCTYPE declaration. The null resolver stops
            // external entities and schemas from being fetched.
            sets.DtdProcessing = DtdProcessing.Prohibit;
            sets.XmlResolver = null;
            XmlReader xreader = XmlReader.Create(sr, sets);

            XmlDocument doc = new XmlDocument();
            doc.Load(xreader);
            return doc;
        }

        public static void ContinueAfterDelay(int millisecondsDelay, Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            var task = Delay(millisecondsDelay);
            // The method returns at once and the action runs later on a pool thread. An exception
            // from the action stays inside the continuation task, which no caller holds.
            task.ContinueWith(_ => action());
        }

        private static Task Delay(int milliseconds)
        {
            var tcs = new TaskCompletionSource<object>();
            // A period of -1 makes the timer fire only once. The callback holds the timer until it
            // fires and disposes it.
            Timer timer = null;
            timer = new Timer(_ => { tcs.SetResult(null); timer.Dispose(); });
            // A delay of -1 means the timer never fires and the task never completes. A value
            // below -1 makes Change throw. A delay of 0 fires almost at once.
            timer.Change(milliseconds, -1);
            return tcs.Task;
        }
    }
}

/*
 * Keeps the overlapping views of PLC memory in a SoftwareConfiguration consistent, and records
 * which memory words are in use. Word, double word and float lists are indexed alike, so entry i
 * of a 32-bit list spans words i and i+1. Editing a double word or a float splits its four bytes
 * into those two words, then RefreshMemoryAfterWordEdition rebuilds every 32-bit entry that shares
 * either word. Each edit works on either the constant lists or the memory lists, chosen by
 * isConstant. The allocation methods act on the current project reached through
 * SoMachineBasicContext, adding or removing a usage tag on a range of memory words.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping
{
    /// <summary>
    /// Helper class providing methods for memory management
    /// </summary>
    public static class MemoryManagementHelper
    {
        /// <summary>
        /// Pushes the double word at index into Words[index] (low 16 bits) and Words[index+1] (high
        /// 16 bits). It then lets the word refresh rebuild the overlapping floats and, when
        /// computeAdjacentDoubleWord is true, the double words starting at index-1 through index+1.
        /// </summary>
        public static void RefreshMemoryAfterDoubleWordEdition(SoftwareConfiguration softwareConfiguration, int index, bool isConstant,
                                          bool computeAdjacentDoubleWord)
        {
            // Only the double-word lists are tested here; the word refresh makes its own checks on
            // the word lists.
            if (softwareConfiguration == null || 
                softwareConfiguration.ConstantDoubleWords == null || 
                softwareConfiguration.MemoryDoubleWords == null)
                return;

            // An empty list for the selected kind means there is nothing to split, so the method
            // returns without change.
            if ((isConstant && softwareConfiguration.ConstantDoubleWords.Count < 1) ||
                (!isConstant && softwareConfiguration.MemoryDoubleWords.Count < 1))
                return;


            // A memory double word with no value is split as 0, so both words become 0.
            int doubleWordValue = 0;
            if (isConstant)
            {
                doubleWordValue = softwareConfiguration.ConstantDoubleWords[index].Value;
            }
            else
            {
                if (softwareConfiguration.MemoryDoubleWords[index].Value != null)
                    doubleWordValue = softwareConfiguration.MemoryDoubleWords[index].Value.Value;
            }

            // BitConverter yields bytes in machine order, so on a little-endian machine bytes 0-1
            // are the low half and bytes 2-3 the high half. For example, 65535 (0x0000FFFF) gives
            // Words[index] = -1 and Words[index+1] = 0, because each half is read back as a signed
            // Int16.
            byte[] doubleWordBytes = BitConverter.GetBytes(doubleWordValue);

            byte[] partOfDoubleWordInBitConvertFormat = new byte[2];
            partOfDoubleWordInBitConvertFormat[0] = doubleWordBytes[0];
            partOfDoubleWordInBitConvertFormat[1] = doubleWordBytes[1];

            Int16 decPartOfDoubleWord = BitConverter.ToInt16(partOfDoubleWordInBitConvertFormat, 0);

            if (isConstant)
            {
                softwareConfiguration.ConstantWords[index].Value = decPartOfDoubleWord;
            }
            else
            {
                softwareConfiguration.MemoryWords[index].Value = decPartOfDoubleWord;
            }

            partOfDoubleWordInBitConvertFormat = new byte[2];
            partOfDoubleWordInBitConvertFormat[0] = doubleWordBytes[2];
            partOfDoubleWordInBitConvertFormat[1] = doubleWordBytes[3];

            decPartOfDoubleWord = BitConverter.ToInt16(partOfDoubleWordInBitConvertFormat, 0);

            if (isConstant)
            {
                softwareConfiguration.ConstantWords[index + 1].Value = decPartOfDoubleWord;
            }
            else
            {
                softwareConfiguration.MemoryWords[index + 1].Value = decPartOfDoubleWord;
            }


            // Both words are refreshed because each one also belongs to the 32-bit entry that
            // starts one word earlier. updateFloats is true, so the floats over these words always
            // follow the new bits, and after the second call Floats[index] is built from both new
            // words.
            RefreshMemoryAfterWordEdition(softwareConfiguration, index, isConstant, computeAdjacentDoubleWord, true);
            RefreshMemoryAfterWordEdition(softwareConfiguration, index + 1, isConstant, computeAdjacentDoubleWord, true);


        }

        /// <summary>
        /// Does the same split as for double words, but starting from the float's IEEE 754 bits:
        /// 1.0f (0x3F800000) gives Words[index] = 0 and Words[index+1] = 16256 on a little-endian
        /// machine. The double words over the two words are always rebuilt, while the floats there
        /// are rebuilt only when computeAdjacentFloat is true.
        /// </summary>
        public static void RefreshMemoryAfterMemoryFloatEdition(SoftwareConfiguration softwareConfiguration, int index, bool isConstant,
                                          bool computeAdjacentFloat)
        {
            if (softwareConfiguration == null ||
                softwareConfiguration.ConstantMemoryFloats == null ||
                softwareConfiguration.MemoryFloats == null)
                return;

            if ((isConstant && softwareConfiguration.ConstantMemoryFloats.Count < 1) ||
                (!isConstant && softwareConfiguration.MemoryFloats.Count < 1))
                return;


            // A memory float with no value is split as 0.0, whose bits are all zero.
            float floatValue = 0;
            if (isConstant)
                floatValue = softwareConfiguration.ConstantMemoryFloats[index].Value;
            else
            {
                if (softwareConfiguration.MemoryFloats[index].Value != null)
                    floatValue = softwareConfiguration.MemoryFloats[index].Value.Value;
            }

            byte[] floatBytes = BitConverter.GetBytes(floatValue);

            byte[] partOfFloatInBitConvertFormat = new byte[2];
            partOfFloatInBitConvertFormat[0] = floatBytes[0];
            partOfFloatInBitConvertFormat[1] = floatBytes[1];

            Int16 decPartOfFloat = BitConverter.ToInt16(partOfFloatInBitConvertFormat, 0);

            if (isConstant)
            {
                softwareConfiguration.ConstantWords[index].Value = decPartOfFloat;
            }
            else
            {
                softwareConfiguration.MemoryWords[index].Value = decPartOfFloat;
            }

            partOfFloatInBitConvertFormat = new byte[2];
            partOfFloatInBitConvertFormat[0] = floatBytes[2];
            partOfFloatInBitConvertFormat[1] = floatBytes[3];

            decPartOfFloat = BitConverter.ToInt16(partOfFloatInBitConvertFormat, 0);

            if (isConstant)
            {
                softwareConfiguration.ConstantWords[index + 1].Value = decPartOfFloat;
            }
            else
            {
                softwareConfiguration.MemoryWords[index + 1].Value = decPartOfFloat;
            }


            // The flags are in the opposite roles from the double-word method: here
            // updateDoubleWords is forced to true and the caller's flag controls the floats.
            RefreshMemoryAfterWordEdition(softwareConfiguration, index, isConstant, true, computeAdjacentFloat);
            RefreshMemoryAfterWordEdition(softwareConfiguration, index + 1, isConstant, true, computeAdjacentFloat);


        }

        /// <summary>
        /// This method is used to synchonise the memory if one word is changed.
        /// It updates the memory objects holding this memory, either double words or floats.
        /// </summary>
        /// <param name="softwareConfiguration"></param>
        /// <param name="index"></param>
        /// <param name="isConstant"></param>
        public static void RefreshMemoryAfterWordEdition(SoftwareConfiguration softwareConfiguration, int index, bool isConstant, 
                                                     bool updateDoubleWords, bool updateFloats)
        {
            // The refresh needs at least two words so that a 32-bit entry can exist; with fewer,
            // it returns without touching anything.
            if (softwareConfiguration == null ||
                softwareConfiguration.ConstantWords == null ||
                softwareConfiguration.MemoryWords == null)
                return;

            if ((isConstant && softwareConfiguration.ConstantWords.Count < 2) ||
                (!isConstant && softwareConfiguration.MemoryWords.Count < 2))
                return;



            #region  COMPUTE WORD
            // wordBytes holds the edited word's two bytes, and a memory word with no value counts
            // as 0.
            Int16 wordValue = 0;
            if (isConstant)
            {
                wordValue = softwareConfiguration.ConstantWords[index].Value;
            }
            else
            {
                if (softwareConfiguration.MemoryWords[index].Value != null)
                    wordValue = softwareConfiguration.MemoryWords[index].Value.Value;
            }

            byte[] wordBytes = BitConverter.GetBytes(wordValue);

            #endregion


            #region DOUBLE WORDS
            // The last word starts no 32-bit entry, since entry i would need word i+1, so this
            // block runs only for indexes below Count - 1.
            if ((isConstant && index < softwareConfiguration.ConstantWords.Count - 1) ||
                (!isConstant && index < softwareConfiguration.MemoryWords.Count - 1))
            {
                #region COMPUTE DOUBLE WORD

                if (updateDoubleWords)
                {
                    // The low half comes from the edited word and the high half is kept from the
                    // existing double word. With Words[5] = 4660 (0x1234) and DoubleWords[5] =
                    // 0x00AB0000, DoubleWords[5] becomes 0x00AB1234 on a little-endian machine.
                    byte[] doubleWordBytes = new byte[4];

                    #region DOUBLE WORD 1 (index, index + 1)
                    int doubleWordValue1 = 0;
                    if (isConstant)
                    {
                        doubleWordValue1 = softwareConfiguration.ConstantDoubleWords[index].Value;
                    }
                    else
                    {
                        if (softwareConfiguration.MemoryDoubleWords[index].Value != null)
                            doubleWordValue1 = softwareConfiguration.MemoryDoubleWords[index].Value.Value;
                    }

                    byte[] doubleWordBytesInBitConvertFormat1 = BitConverter.GetBytes(doubleWordValue1);

                    wordBytes.CopyTo(doubleWordBytes, 0);
                    doubleWordBytes[2] = doubleWordBytesInBitConvertFormat1[2];
                    doubleWordBytes[3] = doubleWordBytesInBitConvertFormat1[3];

                    Int32 decDoubleWord1 = BitConverter.ToInt32(doubleWordBytes, 0);

                    if (isConstant)
                    {
                        softwareConfiguration.ConstantDoubleWords[index].Value = decDoubleWord1;
                    }
                    else
                    {
                        softwareConfiguration.MemoryDoubleWords[index].Value = decDoubleWord1;
                    }
                    #endregion
                }

                if (updateFloats)
                {
                    // The float is rebuilt at the bit level, not by value: its two high bytes are
                    // kept, the low two are replaced, and the four bytes are reinterpreted with
                    // ToSingle.
                    byte[] doubleWordBytes = new byte[4];

                    #region DOUBLE WORD 2 (index, index + 1)
                    float floatValue2 = 0;
                    if (isConstant)
                    {
                        floatValue2 = softwareConfiguration.ConstantMemoryFloats[index].Value;
                    }
                    else
                    {
                        if (softwareConfiguration.MemoryFloats[index].Value != null)
                            floatValue2= softwareConfiguration.MemoryFloats[index].Value.Value;
                    }

                    byte[] floatBytesInBitConvertFormat2 = BitConverter.GetBytes(floatValue2);

                    wordBytes.CopyTo(doubleWordBytes, 0);
                    doubleWordBytes[2] = floatBytesInBitConvertFormat2[2];
                    doubleWordBytes[3] = floatBytesInBitConvertFormat2[3];

                    float decFloat2 = BitConverter.ToSingle(doubleWordBytes, 0);

                    if (isConstant)
                    {
                        softwareConfiguration.ConstantMemoryFloats[index].Value = decFloat2;
                    }
                    else
                    {
                        softwareConfiguration.MemoryFloats[index].Value = decFloat2;
                    }

                    #endregion


                }
                #endregion
            }

            // The word at index is also the high half of the entry that starts one word earlier,
            // which exists only when index > 0.
            if (index > 0)
            {
                #region COMPUTE DOUBLE WORD

                if (updateDoubleWords)
                {
                    // Continuing the example, DoubleWords[4] = 7 (0x00000007) keeps its low half
                    // and becomes 0x12340007 once Words[5] is 0x1234.
                    byte[] doubleWordBytes = new byte[4];

                    #region DOUBLE WORD 1 (index - 1, index)
                    int doubleWordValue1 = 0;
                    if (isConstant)
                    {
                        doubleWordValue1 = softwareConfiguration.ConstantDoubleWords[index - 1].Value;
                    }
                    else
                    {
                        if (softwareConfiguration.MemoryDoubleWords[index - 1].Value != null)
                            doubleWordValue1 = softwareConfiguration.MemoryDoubleWords[index - 1].Value.Value;
                    }

                    byte[] doubleWordBytesInBitConvertFormat1 = BitConverter.GetBytes(doubleWordValue1);

                    doubleWordBytes[0] = doubleWordBytesInBitConvertFormat1[0];
                    doubleWordBytes[1] = doubleWordBytesInBitConvertFormat1[1];
                    wordBytes.CopyTo(doubleWordBytes, 2);

                    Int32 decDoubleWord1 = BitConverter.ToInt32(doubleWordBytes, 0);

                    if (isConstant)
                    {
                        softwareConfiguration.ConstantDoubleWords[index - 1].Value = decDoubleWord1;
                    }
                    else
                    {
                        softwareConfiguration.MemoryDoubleWords[index - 1].Value = decDoubleWord1;
                    }
                    #endregion
                }

                if (updateFloats)
                {
                    // The same high-half replacement is applied to the float that starts at index
                    // - 1.
                    byte[] doubleWordBytes = new byte[4];

                    #region DOUBLE WORD 2 (index - 1, index)
                    float floatValue2 = 0;
                    if (isConstant)
                    {
                        floatValue2 = softwareConfiguration.ConstantMemoryFloats[index - 1].Value;
                    }
                    else
                    {
                        if (softwareConfiguration.MemoryFloats[index - 1].Value != null)
                            floatValue2 = softwareConfiguration.MemoryFloats[index - 1].Value.Value;
                    }

                    byte[] floatBytesInBitConvertFormat2 = BitConverter.GetBytes(floatValue2);

                    doubleWordBytes[0] = floatBytesInBitConvertFormat2[0];
                    doubleWordBytes[1] = floatBytesInBitConvertFormat2[1];
                    wordBytes.CopyTo(doubleWordBytes, 2);

                    float decFloat2 = BitConverter.ToSingle(doubleWordBytes, 0);

                    if (isConstant)
                    {
                        softwareConfiguration.ConstantMemoryFloats[index - 1].Value = decFloat2;
                    }
                    else
                    {
                        softwareConfiguration.MemoryFloats[index - 1].Value = decFloat2;
                    }

                    #endregion
                }
                #endregion
            }
            #endregion

        }

        /// <summary>
        /// Tags the memory words whose Index lies in [index, index + quantity) with usage, in the
        /// current project. Arguments are checked first and throw ArgumentException when invalid. A
        /// range past the end returns false without tagging anything: with 100 words, index 98 and
        /// quantity 3 gives 101 &gt; 100, while quantity 2 tags words 98 and 99. A quantity of 0
        /// selects nothing and still returns true.
        /// </summary>
        public static bool AllocateMemoryWords(int index, int quantity, string usage)
        {
            if (index < 0)
                throw new ArgumentException("index must be positive");

            if (quantity < 0)
                throw new ArgumentException("quantity must be positive");

            if (string.IsNullOrEmpty(usage))
                throw new ArgumentException("usage must be a non-empty string");

            //overflow
            int memoryCount = SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.MemoryWords.Count;

            if (index > memoryCount || index + quantity > memoryCount)
                return false;


            // Words are selected by their Index property, not by their position in the list.
            // ToList materializes the query before ForEach changes the words.
            IEnumerable<MemoryWord> memoryWordIndexed = SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.MemoryWords.Where(mw => mw.Index >= index && mw.Index < index + quantity);

            memoryWordIndexed.ToList().ForEach(item => item.AddUsage(usage));
                
            return true;
        }

        /// <summary>
        /// Mirrors AllocateMemoryWords with the same checks and range, but removes usage from each
        /// selected word instead of adding it.
        /// </summary>
        public static bool DeallocateMemoryWords(int index, int quantity, string usage)
        {            
            if (index < 0)
                throw new ArgumentException("index must be positive");

            if(quantity < 0)
                throw new ArgumentException("quantity must be positive");

            if (string.IsNullOrEmpty(usage))
                throw new ArgumentException("usage must be a non-empty string");

            //overflow
            int memoryCount = SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.MemoryWords.Count;

            if (index > memoryCount || index + quantity > memoryCount)
                return false;

            

            IEnumerable<MemoryWord> memoryWordIndexed = SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.MemoryWords.Where(mw => mw.Index >= index && mw.Index < index + quantity);

            memoryWordIndexed.ToList().ForEach(item => item.RemoveUsage(usage));

            return true;
        }
    }
}

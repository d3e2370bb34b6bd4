using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction
{
    /// <summary>
    /// Maps the n-th input or output of a user function block to its word object and bit:
    /// each word object carries 16 of them.
    /// </summary>
    public static class InputOutputObjectHelper
    {
        /// <summary>Inputs or outputs held by one word object.</summary>
        public const int BitsPerWord = 16;

        /// <summary>Word object of input <paramref name="index"/> (null when there is none).</summary>
        public static UserFunctionObject GetInputObjectFromIndex(IList<UserFunctionObject> inputObjects, int index)
        {
            return GetObject(inputObjects, index);
        }

        /// <summary>Word object of output <paramref name="index"/> (null when there is none).</summary>
        public static UserFunctionObject GetOutputObjectFromIndex(IList<UserFunctionObject> outputObjects, int index)
        {
            return GetObject(outputObjects, index);
        }

        /// <summary>Bit of input or output <paramref name="index"/> in its word object.</summary>
        public static int GetIndexInFunctionWord(int index)
        {
            return index % BitsPerWord;
        }

        private static UserFunctionObject GetObject(IList<UserFunctionObject> objects, int index)
        {
            int word = index / BitsPerWord;
            return objects != null && word < objects.Count ? objects[word] : null;
        }
    }
}

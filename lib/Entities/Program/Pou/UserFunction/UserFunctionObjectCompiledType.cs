namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction
{
    /// <summary>
    /// Compiled type of an object of a user function or function block (the address computer names the three POU, UDFB_Part and UFB).
    /// </summary>
    public enum UserFunctionObjectCompiledType
    {
        /// <summary>Word.</summary>
        Word = 0,
        /// <summary>Same as Word.</summary>
        Eword = Word,
        /// <summary>Same as Word.</summary>
        CompiledWord = Word,
        /// <summary>Same as Word.</summary>
        WORD = Word,
        /// <summary>Same as Word.</summary>
        Int16 = Word,
        /// <summary>Same as Word.</summary>
        Int = Word,
        /// <summary>DoubleWord.</summary>
        DoubleWord = 1,
        /// <summary>Same as DoubleWord.</summary>
        Edword = DoubleWord,
        /// <summary>Same as DoubleWord.</summary>
        CompiledDouble = DoubleWord,
        /// <summary>Same as DoubleWord.</summary>
        DWORD = DoubleWord,
        /// <summary>Same as DoubleWord.</summary>
        DInt = DoubleWord,
        /// <summary>Same as DoubleWord.</summary>
        Int32 = DoubleWord,
        /// <summary>Same as DoubleWord.</summary>
        Double = DoubleWord,
        /// <summary>Float.</summary>
        Float = 2,
        /// <summary>Same as Float.</summary>
        Ereal = Float,
        /// <summary>Same as Float.</summary>
        CompiledFloat = Float,
        /// <summary>Same as Float.</summary>
        FLOAT = Float,
        /// <summary>Same as Float.</summary>
        Real = Float,
        /// <summary>Bool.</summary>
        Bool = 3,
        /// <summary>Same as Word.</summary>
        POU = Word,
        /// <summary>Same as DoubleWord.</summary>
        UDFB_Part = DoubleWord,
        /// <summary>Same as Float.</summary>
        UFB = Float
    }
}

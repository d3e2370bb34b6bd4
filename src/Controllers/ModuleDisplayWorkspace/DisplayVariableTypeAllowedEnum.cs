/*
 * Flags of display variable kinds; each basic kind owns one power-of-two bit, so kinds combine
 * with bitwise OR.
 */
using System;
using JaldeMex.Automation.SoMachineBasic.Entities;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace
{
    [Flags]
    public enum DisplayVariableTypeAllowedEnum
    {
        none = 0,
        I = 1,
        Q = 2,
        IW = 4,
        QW = 8,
        IWS = 16,
        QWS = 32,
        M = 64,
        S = 128,
        MW = 256,
        MD = 512,
        KW = 1024,
        SW = 2048,
        /// <summary>
        /// MD lies in memoryVariable but in neither bit nor word.
        /// </summary>
        bit = I | Q | M | S,
        word = IW | QW | IWS | QWS | MW | KW | SW,
        io = I | Q | IW | QW | IWS | QWS,
        memoryVariable = M | S | MW | MD | KW | SW,
        all = io | memoryVariable,
        /// <summary>
        /// NUM, 4096, lies outside all.
        /// </summary>
        NUM = 4096,
    }
}

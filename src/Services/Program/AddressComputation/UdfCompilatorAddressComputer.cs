/*
 * Shared base for address computers: it keeps one running counter per compiled type and object
 * type, assigns each object the counter's current value through GetCompiledAddress, and marks the
 * result failed when a counter passes the objects limitation. Execute picks a subclass, runs it
 * once and returns its Result.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Program.AddressComputation
{
    using Entities;
    using Entities.PLCObjects;
    using Entities.Program.Pou.UserFunction;
    using System;
    using System.Collections.Generic;
    using Key = Entities.Program.Pou.UserFunction.UserFunctionObjectType;

    public abstract class UdfCompilatorAddressComputer
    {
        /// <summary>
        /// Nine counters, three object types under each of three compiled types, all starting at
        /// zero; a type outside these throws KeyNotFoundException on lookup.
        /// </summary>
        private readonly Dictionary<UserFunctionObjectCompiledType, Dictionary<Key, int>> _countPerTypePerCompiledType;

        public static AddressCompilationResult Execute(ProjectDescriptor projectDescriptor)
        {
            // A new computer per call, so counters start at zero and the result starts as success
            // for each project.
            var addressComputer = AddressComputerFactory.BuildAddressComputer(projectDescriptor.ManagementLevel);

            addressComputer.ComputeProjectAddresses(projectDescriptor);
            return addressComputer.Result;
        }

        public abstract void ComputeProjectAddresses(ProjectDescriptor projectDescriptor);

        #region Properties

        /// <summary>
        /// Starts as success and is only ever replaced by a failed result, so one overflow fails
        /// the whole run.
        /// </summary>
        public AddressCompilationResult Result { get; private set; }
        #endregion

        #region Constructor

        protected UdfCompilatorAddressComputer()
        {
            Result = new AddressCompilationResult(true);
            _countPerTypePerCompiledType = new Dictionary<UserFunctionObjectCompiledType, Dictionary<Key, int>>
            {
                {
                    UserFunctionObjectCompiledType.POU, new Dictionary<Key, int>
                    {
                        {Key.Input, 0},
                        {Key.Output, 0},
                        {Key.Internal, 0},
                    }
                },
                {
                    UserFunctionObjectCompiledType.UFB, new Dictionary<Key, int>
                    {
                        {Key.Input, 0},
                        {Key.Output, 0},
                        {Key.Internal, 0},
                    }
                },
                {
                    UserFunctionObjectCompiledType.UDFB_Part,new Dictionary<Key, int>
                    {
                        {Key.Input, 0},
                        {Key.Output, 0},
                        {Key.Internal, 0},
                    }
                }
            };
        }
        #endregion

        #region Methods

        protected void SetCompiledAddressAndCheckLimitation(UserFunctionObject userFunctionObject)
        {
            SetCompiledAddress(userFunctionObject);

            // The check runs after the increment, so it compares the count of objects already
            // placed. With a limit of 10, the tenth object gets index 9, the count becomes 10, and
            // the result still passes; the eleventh object fails it.
            if (IsOutOfBounds(userFunctionObject))
            {
                // Addressing continues after a failure; later objects still get addresses while
                // the result stays failed.
                Result = new AddressCompilationResult(false);
            }
        }

        protected void SetCompiledAddress(UserFunctionObject userFunctionObject)
        {
            // The count before incrementing is the object's index: the third object of a pair gets
            // 2 and leaves the counter at 3. Counters are shared across all POUs and blocks, so
            // call order sets the addresses.
            int typeCount = _countPerTypePerCompiledType[userFunctionObject.CompiledType][userFunctionObject.Type];

            userFunctionObject.CompiledAddress = userFunctionObject.GetCompiledAddress(typeCount);
            _countPerTypePerCompiledType[userFunctionObject.CompiledType][userFunctionObject.Type]++;
        }

        private bool IsOutOfBounds(UserFunctionObject userFunctionObject)
        {
            int typeCount = _countPerTypePerCompiledType[userFunctionObject.CompiledType][userFunctionObject.Type];

            return
                typeCount
                >
                PlcObjectLimitationConstants.UserFunctionPouObjectsLimitation;
        }

        #endregion
    }
}

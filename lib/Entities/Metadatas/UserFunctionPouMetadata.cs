using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Metadatas
{
    /// <summary>
    /// Metadata of a user function: description, protection and its objects.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(UserFunctionBlockPouMetadata))]
    public class UserFunctionPouMetadata : PouMetadata
    {
        /// <summary>Creates empty metadata.</summary>
        public UserFunctionPouMetadata()
        {
            UserFunctionObjects = new List<UserFunctionObject>();
        }

        /// <summary>Position of the function among the user functions.</summary>
        public int PouIndex { get; set; }

        /// <summary>Description of the function.</summary>
        public string Description { get; set; }

        /// <summary>Password protecting the function.</summary>
        public string Password { get; set; }

        /// <summary>Call depth of the function.</summary>
        public int Depth { get; set; }

        /// <summary>Parameters, return value and variables.</summary>
        public List<UserFunctionObject> UserFunctionObjects { get; set; }
    }
}

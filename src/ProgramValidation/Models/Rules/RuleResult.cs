/*
 * Holds the outcome of one validation rule: the rule, a validation state and a list of element
 * strings. Setting Elements rebuilds the list and drops null or empty entries. An entry that
 * contains "%UDF" (in any case) and matches the business UDF pattern has each match replaced with
 * the displayed address of its user function object, found through the service-located context's
 * PLC objects.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using System;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
public class RuleResult
{
    private readonly List<string>  _elements;



    public Rule Rule { get; internal set; }

    public LadderValidationStates State { get; set; }

    public string[] Elements
    {
        // Returns a new array, so a caller that edits the result does not change the stored
        // elements.
        get { return _elements.ToArray(); }
        set
        {
            _elements.Clear();
            if (value != null)
                foreach (string e in value)
                    if (string.IsNullOrEmpty(e) == false)
                    {
						// UDF object complete path display
                        if(e.ToUpper().Contains("%UDF"))
	                    {
		                    if (AddressParser.BusinessUdfObject.IsMatch(e))
		                    {
			                    _elements.Add(AddressParser.BusinessUdfObject.Replace(e, match =>
			                    {
				                    var plcObjects = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects;
				                    var udfPlcObject = plcObjects.GetPlcObject(match.Value) as UserFunctionObject;
				                    if (udfPlcObject != null)
				                    {
					                    return udfPlcObject.DisplayedAddress;
				                    }
				                    // A match with no user function object behind it is kept as it
				                    // is rather than dropped.
				                    return match.Value;
			                    }));
		                    }
		                    else
		                    {
			                    _elements.Add(e);
		                    }
						}						
	                    else
	                    {
		                    _elements.Add(e);
	                    }						
                    }
        }
    }

    public RuleResult()
    {
        _elements = new List<string>();
    }
}
}

using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile
{
    /// <summary>
    /// A page of the display: its name, the template it was built from, the screen drawn behind it
    /// (by name), its zones and its page-level actions.
    /// </summary>
    [Serializable]
    public class KP_Page
    {
        private List<KP_Zone> _zones = new List<KP_Zone>();
        private List<KP_Action> _actions = new List<KP_Action>();

        /// <summary>
        /// Gets or sets the page id.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the page name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the template the page was built from.
        /// </summary>
        public TemplateType TemplateId { get; set; }

        /// <summary>
        /// Gets or sets the name of the screen drawn behind the page.
        /// </summary>
        public string BackgroundName { get; set; }

        /// <summary>
        /// Gets or sets the help text.
        /// </summary>
        public string HelpText { get; set; }

        /// <summary>
        /// Gets or sets whether a password is asked before the page opens.
        /// </summary>
        public bool IsPasswordProtected { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        public int Password { get; set; }

        /// <summary>
        /// Gets or sets the zones.
        /// </summary>
        public List<KP_Zone> Zones
        {
            get { return _zones; }
            set { _zones = value ?? new List<KP_Zone>(); }
        }

        /// <summary>
        /// Gets or sets the page-level actions.
        /// </summary>
        public List<KP_Action> Actions
        {
            get { return _actions; }
            set { _actions = value ?? new List<KP_Action>(); }
        }

        /// <summary>
        /// Numbers the temporary variables used anywhere on the page: every variable of one name
        /// gets the same id, ids counting from 0 in order of first use (numeric and text variables
        /// separately).
        /// </summary>
        public void UpdateTemporaryVariableId()
        {
            var numericIds = new Dictionary<string, int>();
            var textIds = new Dictionary<string, int>();
            foreach (IDataObject dataObject in AllDataObjects())
            {
                var numeric = dataObject as TemporaryVariable;
                if (numeric != null)
                {
                    numeric.Id = IdOf(numericIds, numeric.Name);
                }
                var text = dataObject as TemporaryStrVariable;
                if (text != null)
                {
                    text.Id = IdOf(textIds, text.Name);
                }
            }
        }

        private static int IdOf(Dictionary<string, int> ids, string name)
        {
            string key = name ?? string.Empty;
            int id;
            if (!ids.TryGetValue(key, out id))
            {
                id = ids.Count;
                ids.Add(key, id);
            }
            return id;
        }

        private IEnumerable<IDataObject> AllDataObjects()
        {
            var actions = new List<KP_Action>(_actions);
            foreach (KP_Object kpObject in _zones.SelectMany(zone => zone.Objects))
            {
                foreach (KP_Attribute attribute in kpObject.Attributes)
                {
                    foreach (IDataObject dataObject in Expand(attribute.DataObject))
                    {
                        yield return dataObject;
                    }
                }
                foreach (IDataObject dataObject in Expand(kpObject.IsVisible).Concat(Expand(kpObject.IsSelectable)).Concat(Expand(kpObject.IsEditable)))
                {
                    yield return dataObject;
                }
                actions.AddRange(kpObject.Actions);
            }
            foreach (KP_Action action in actions)
            {
                var function = action.DoAction as KP_Function;
                var navigation = action.DoAction as KP_Navigation;
                IEnumerable<IDataObject> parameters = function != null ? function.Parameters : navigation != null ? navigation.Parameters : Enumerable.Empty<IDataObject>();
                foreach (IDataObject dataObject in parameters.SelectMany(Expand))
                {
                    yield return dataObject;
                }
            }
        }

        private static IEnumerable<IDataObject> Expand(IDataObject dataObject)
        {
            if (dataObject == null)
            {
                yield break;
            }
            yield return dataObject;
            var function = dataObject as KP_Function;
            if (function != null)
            {
                foreach (IDataObject parameter in function.Parameters.SelectMany(Expand))
                {
                    yield return parameter;
                }
            }
        }
    }
}

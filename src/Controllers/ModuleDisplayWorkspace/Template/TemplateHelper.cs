/*
 * Reads or converts a display text data object between its label and custom-text forms; both
 * methods pick a branch from a boolean flag and test the object's runtime type, so a mismatched or
 * null object gives an empty string or null rather than an exception.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
    public static class TemplateHelper
    {
        /// <summary>
        /// When isLabel is true, this reads Label from a LabelTextViewModel, and when it is false,
        /// it reads Text from a CustomTextViewModel; any other pairing falls through to the empty
        /// string.
        /// </summary>
        public static string GetTextFrom(bool isLabel, DisplayDataObjectViewModel textViewModel)
        {
            if (isLabel)
            {
                var labelViewModel = textViewModel as LabelTextViewModel;
                if (labelViewModel != null)
                {
                    return labelViewModel.Label;
                }
            }
            else
            {
                var customViewModel = textViewModel as CustomTextViewModel;
                if (customViewModel != null)
                {
                    return customViewModel.Text;
                }
            }
            return string.Empty;
        }

        /// <Summary>
        ///  To change the dataObject from custom to LabelTextViewModel or vice versa
        /// </Summary>
        /// <param name="changeToLabel"></param>
        /// <param name="previousDataObject"></param>
        /// <returns></returns>
        public static DisplayDataObjectViewModel ChangeDataObject(bool changeToLabel, DisplayDataObjectViewModel previousDataObject)
        {
            // This stays null when the previous object is of neither type, so the caller gets null
            // and nothing is disposed.
            DisplayDataObjectViewModel newText = null;

            if (changeToLabel)
            {
                if (previousDataObject is LabelTextViewModel)
                {
                    return previousDataObject;
                }

                var customViewModel = previousDataObject as CustomTextViewModel;
                if (customViewModel != null)
                {
                    newText = new LabelTextViewModel(customViewModel.Text);
                }
            }
            else
            {
                if (previousDataObject is CustomTextViewModel)
                {
                    return previousDataObject;
                }

                var labelViewModel = previousDataObject as LabelTextViewModel;
                if (labelViewModel != null)
                {
                    // The label text becomes the custom text of the new object.
                    newText = new CustomTextViewModel(labelViewModel.Label, 40);
                }
            }

            if (newText != null)
            {
                // The old object is disposed only when a replacement was built from its text; an
                // object that is returned as is stays live.
                previousDataObject.Dispose();
            }

            return newText;
        }
    }
}

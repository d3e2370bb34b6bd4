/*
 * Edits one SMS string entry, made of an index, a text and a type, and validates it through
 * IDataErrorInfo. The constructor copies the values from the entity, or leaves the defaults when
 * given null; nothing in this class writes them back. Content is checked according to Type. For
 * AllStrings and CommandReply, the check scans "$" keywords, works out how much they change the
 * length budget, then tests the encoding and the length limits. For TelephoneNumber, the text must
 * be GSM-only and within a length cap. When the project's management level allows it, content that
 * reads as a memory word must also exist and be allocated among the PLC objects.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Com;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Com
{
    public class SendRecvSmsStringViewModel : DirtyViewModelBase, IDataErrorInfo
    {

        /// <summary>
        /// Marks the start of every keyword; doubled, as "$$", it is the literal dollar keyword.
        /// </summary>
        const string DollarConst = "$";
        const int MaxCharsAllowedInUnicode = 45;
        const int MaxCharsAllowedInGsm = 105;
        const int MaxCharsAllowedInPhoneNumber = 32;
        /// <summary>
        /// Maps each keyword name to the number of characters it counts as in the length budget.
        /// For example, "$DATE" takes 5 characters in the text but counts as 8.
        /// </summary>
        readonly static Dictionary<string, int> Keywords = new Dictionary<string, int>
            {
                {"DATE",8}, 
                {"TIME",8},
                {"VAD",12},
                {"VBD",12},
                {DollarConst,1}
            };

        #region Properties

        private int _index;

        /// <summary>
        /// Gets or sets index of the string
        /// </summary>
        public int Index
        {
            get { return _index; }
            set
            {
                if (value != _index)
                {
                    _index = value;
                    OnPropertyChanged("Index");
                }
            }
        }

        private string _content;

        /// <summary>
        /// Gets or sets string content
        /// </summary>
        public string Content
        {
            get { return _content; }
            set
            {
                if (_content != value)
                {
                    _content = value;
                    OnPropertyChanged("Content");
                }
            }
        }

        private SmsStringType _type;

        /// <summary>
        /// Gets or sets string type
        /// </summary>
        public SmsStringType Type
        {
            get { return _type; }
            set
            {
                if (_type != value)
                {
                    _type = value;
                    OnPropertyChanged("Type");
                }
            }
        }

        /// <summary>
        /// Set true only by the constructor when an entity is given; the Content checks in the
        /// indexer never update it.
        /// </summary>
        private bool _isValid;

        /// <summary>
        /// Gets or sets IsValid state indicator
        /// </summary>
        public bool IsValid
        {
            get { return _isValid; }
            set
            {
                if (_isValid != value)
                {
                    _isValid = value;
                    OnCleanPropertyChanged("IsValid");
                }
            }
        }
        #endregion

        #region Constructor
        public SendRecvSmsStringViewModel(SendRecvSmsString sendRecvSmsString)
        {
            // With a null entity the fields keep their defaults: null content, index 0, the
            // default type and IsValid false.
            if (sendRecvSmsString != null)
            {
                _index = sendRecvSmsString.Index;
                _content = sendRecvSmsString.Content;
                _type = sendRecvSmsString.Type;
                _isValid = true;
            }
        }
        #endregion

        #region Methods

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Index":
                        break;
                    case "Content":
                        // Null or empty content gives no error, whatever the type.
                        if (!string.IsNullOrEmpty(Content))
                        {
                            switch (Type)
                            {
                                case SmsStringType.AllStrings:
                                case SmsStringType.CommandReply:
                                    {
                                        // Adds up, over each recognised keyword, its counted size
                                        // minus the characters it really takes ("$" plus its
                                        // name); the length limits below are reduced by this
                                        // total.
                                        var sizeOfKeyWords = 0;
                                        // Verify if the content has keywords.
                                        int index = 0;
                                        // Each pass finds the next "$" from index; every "$" must
                                        // begin a recognised keyword, or the check fails at once.
                                        while (index != -1)
                                        {
                                            // Search for Delimiter $
                                            index = Content.IndexOf(DollarConst, index, System.StringComparison.Ordinal);
                                            if (index != -1)
                                            {
                                                bool bKeywordFind = false;
                                                // A keyword must be at the start of the content or
                                                // follow a space.
                                                bool spaceBeforeKeyword = index == 0;
                                                foreach (KeyValuePair<string, int> keyvaluePair in Keywords)
                                                {
                                                    // Verify more space at the end
                                                    int lastPos = index + Enumerable.Count(keyvaluePair.Key) + 1;
                                                    string space = " ";
                                                    // Verify space before
                                                    if (index > 0)
                                                    {
                                                        spaceBeforeKeyword = Content[index - 1] == ' ';
                                                    }
                                                    // delimiter at the end of string
                                                    if (Content.Length == lastPos)
                                                    {
                                                        // No space at the end
                                                        space = string.Empty;
                                                    }

                                                    // A match needs "$KEY " with a trailing space, or
                                                    // "$KEY" at the end of the string. So "$TIME" at the
                                                    // end matches, but "$TIMEX" matches nothing. The
                                                    // bKeywordFind test keeps only the first match in
                                                    // dictionary order.
                                                    if (spaceBeforeKeyword && !bKeywordFind && index + keyvaluePair.Key.Length + space.Length + 1 <= Content.Length)
                                                    {
                                                        if (Content.Substring(index + 1, keyvaluePair.Key.Length + space.Length).Equals(keyvaluePair.Key + space))
                                                        {
                                                            bKeywordFind = true;
                                                            sizeOfKeyWords += keyvaluePair.Value;
                                                            // Example: "$DATE" adds 8 and subtracts 5, so it
                                                            // takes 3 more characters from each limit.
                                                            sizeOfKeyWords -= Enumerable.Count(keyvaluePair.Key) + 1;
                                                            // For "$$", this skips the second "$", and the
                                                            // index++ after the loop moves past it, so it is not
                                                            // read as the start of another keyword.
                                                            if (keyvaluePair.Key.Equals(DollarConst))
                                                            {
                                                                // Character $$ is allowed
                                                                index++;
                                                            }
                                                            if(Type == SmsStringType.CommandReply)
                                                            {
                                                                // A reply holding only a keyword results in an empty SMS, this is not allowed.
                                                                if (Enumerable.Count(keyvaluePair.Key) + 1 == Content.Replace(" ",string.Empty).Length)
                                                                {
                                                                    return LocalizationResources.smsCommandOnlyKeyword;
                                                                }
                                                            }

                                                        }
                                                    }
                                                }
                                                // Error not find keyword in list
                                                if (!bKeywordFind)
                                                {
                                                    // Any "$" that begins no recognised keyword, or that
                                                    // has no space before it, ends validation with this
                                                    // message.
                                                    return string.Format(LocalizationResources.smsKeywordNotRecognized);
                                                }
                                                index++;
                                            }
                                        }
                                        // The encoding checks run only after every "$" has been
                                        // accepted.
                                        if (!EncodingHelper.IsUnicode(Content))
                                        {
                                            return string.Format(LocalizationResources.smsEncodingNotUnicode);
                                        }

                                        // Sms string allowed limit
                                        if(!EncodingHelper.IsGsm(Content) && Content.Length > MaxCharsAllowedInUnicode - sizeOfKeyWords)
                                        {
                                            return string.Format(LocalizationResources.smsEncodingUnicodeMaxLength, MaxCharsAllowedInUnicode);
                                        }
                                        // Every text, GSM or not, is also held to the GSM limit
                                        // minus the keyword total.
                                        if (Content.Length > MaxCharsAllowedInGsm - sizeOfKeyWords)
                                        {
                                            return string.Format(LocalizationResources.smsEncodingGsmMaxLength, MaxCharsAllowedInGsm);
                                        }
                                    }
                                    break;
                                case SmsStringType.TelephoneNumber:
                                    // Verify if string is GSM only
                                    if (!EncodingHelper.IsGsm(Content))
                                    {
                                        return string.Format(LocalizationResources.smsEncodingNotGsm);
                                    }
                                    // Verify if lenght is less than authorized
                                    if (Content.Length > MaxCharsAllowedInPhoneNumber)
                                    {
                                        return string.Format(LocalizationResources.smsEncodingPhoneNumberMaxLength, MaxCharsAllowedInPhoneNumber);
                                    }
                                    break;
                            }

                            // Runs for every type once its own checks pass, but only when the
                            // project's management level supports SMS field validation.
                            if (JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsSmsFieldsValidation(ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.ManagementLevel))
                            {
                                // Only content that ItsOperandType classifies as a memory word is
                                // checked against the PLC objects.
                                var memoryType = _content.ItsOperandType();
                                if (memoryType == SimpleOperandType.MemoryWord)
                                {
                                    bool memoryWordAllocated;
                                    // ContainsAddress reports through its result whether the
                                    // address exists, and through the out argument whether it is
                                    // allocated.
                                    if (!ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.ContainsAddress(_content, out memoryWordAllocated))
                                    {
                                        return string.Format(Resources.LocalizationResources.DoesNotExist, _content);
                                    }
                                    if (!memoryWordAllocated)
                                    {
                                        return string.Format(LocalizationResources.LadderOperatorNonAllocatedDescriptor, _content);
                                    }
                                    var plcObject = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.GetPlcObject(_content, false, true);
                                    // A third check, run only when an object is found: it must be
                                    // strictly allocated as a memory word; a null object skips it.
                                    if (plcObject != null && !AllocationHelper.IsStrictlyAllocated(plcObject, memoryType))
                                    {
                                        return string.Format(LocalizationResources.LadderOperatorNonAllocatedDescriptor, _content);
                                    }
                                }

                            }

                        }
                        break;
                }

                return string.Empty;
            }
        }

        public string Error
        {
            get
            {
                // The Index column always returns an empty string, so Error equals the Content
                // message.
                return this["Index"] + this["Content"];
            }
        }
        #endregion    

    }
}

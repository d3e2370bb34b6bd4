using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Com;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Com
{
    /// <summary>
    /// Editor of the SMS block (SEND_RECV_SMS): its phone number, command and message tables, one
    /// SendRecvSmsStringViewModel a string. The strings reach the block on save.
    /// </summary>
    public class SendRecvSmsViewModel : FbComViewModelBase
    {
        #region Fields

        private readonly ObservableCollection<SendRecvSmsStringViewModel> _phoneNumbers = new ObservableCollection<SendRecvSmsStringViewModel>();
        private readonly ObservableCollection<SendRecvSmsStringViewModel> _commands = new ObservableCollection<SendRecvSmsStringViewModel>();
        private readonly ObservableCollection<SendRecvSmsStringViewModel> _messages = new ObservableCollection<SendRecvSmsStringViewModel>();

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the editor of the given SMS block.
        /// </summary>
        public SendRecvSmsViewModel(SendRecvSMS sendRecvSms)
            : base(sendRecvSms)
        {
            if (sendRecvSms != null)
            {
                LoadStrings();
            }
        }

        #endregion

        #region Properties

        private SendRecvSMS SendRecvSms
        {
            get { return AssociatedFunctionBlock as SendRecvSMS; }
        }

        /// <summary>
        /// Gets the phone numbers.
        /// </summary>
        public ObservableCollection<SendRecvSmsStringViewModel> PhoneNumbers
        {
            get { return _phoneNumbers; }
        }

        /// <summary>
        /// Gets the commands.
        /// </summary>
        public ObservableCollection<SendRecvSmsStringViewModel> Commands
        {
            get { return _commands; }
        }

        /// <summary>
        /// Gets the messages.
        /// </summary>
        public ObservableCollection<SendRecvSmsStringViewModel> Messages
        {
            get { return _messages; }
        }

        private IEnumerable<SendRecvSmsStringViewModel> AllStrings
        {
            get { return _phoneNumbers.Concat(_commands).Concat(_messages); }
        }

        /// <summary>
        /// Gets whether the block or one of its strings has edits.
        /// </summary>
        public override bool DeepDirty
        {
            get { return base.DeepDirty || AllStrings.Any(s => s.Dirty); }
        }

        /// <summary>
        /// Gets whether the block and every string are valid.
        /// </summary>
        public override bool IsValid
        {
            get { return base.IsValid && AllStrings.All(s => string.IsNullOrEmpty(s.Error)); }
        }

        /// <summary>
        /// Gets the block's error followed by the error of each string, one a line.
        /// </summary>
        public override string Error
        {
            get
            {
                var errors = new[] { base.Error }
                    .Concat(AllStrings.Select(s => s.Error))
                    .Where(e => !string.IsNullOrEmpty(e));
                return string.Join("\n", errors);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns a copy of the block holding the edited strings.
        /// </summary>
        public override IFunctionBlock VirtualizeCurrentFunctionBlock()
        {
            var sms = (SendRecvSMS)base.VirtualizeCurrentFunctionBlock();
            WriteStrings(_phoneNumbers, sms.PhoneNumbers);
            WriteStrings(_commands, sms.Commands);
            WriteStrings(_messages, sms.Messages);
            return sms;
        }

        /// <summary>
        /// Writes the strings to the block when everything is valid.
        /// </summary>
        public override void SaveCurrentViewModel()
        {
            if (IsValid)
            {
                WriteStrings(_phoneNumbers, SendRecvSms.PhoneNumbers);
                WriteStrings(_commands, SendRecvSms.Commands);
                WriteStrings(_messages, SendRecvSms.Messages);
                foreach (var s in AllStrings)
                {
                    s.SetClean();
                }

                base.SaveCurrentViewModel();
            }
        }

        /// <summary>
        /// Reloads the strings from the block.
        /// </summary>
        public override void CleanCurrentViewModel()
        {
            LoadStrings();
            base.CleanCurrentViewModel();
        }

        private void LoadStrings()
        {
            Fill(_phoneNumbers, SendRecvSms.PhoneNumbers);
            Fill(_commands, SendRecvSms.Commands);
            Fill(_messages, SendRecvSms.Messages);
        }

        private void Fill(ObservableCollection<SendRecvSmsStringViewModel> target, IEnumerable<SendRecvSmsString> source)
        {
            foreach (var s in target)
            {
                s.PropertyChanged -= OnStringPropertyChanged;
            }

            target.Clear();
            foreach (var s in source)
            {
                var viewModel = new SendRecvSmsStringViewModel(s);
                viewModel.PropertyChanged += OnStringPropertyChanged;
                target.Add(viewModel);
            }
        }

        private static void WriteStrings(IList<SendRecvSmsStringViewModel> source, IList<SendRecvSmsString> target)
        {
            for (int i = 0; i < source.Count && i < target.Count; i++)
            {
                target[i].Content = source[i].Content;
                target[i].Type = source[i].Type;
            }
        }

        private void OnStringPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnCleanPropertyChanged("DeepDirty");
        }

        #endregion
    }
}

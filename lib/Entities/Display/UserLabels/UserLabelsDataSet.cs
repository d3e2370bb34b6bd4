using System;
using System.Data;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Display.UserLabelsInterfaces;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.UserLabels
{
    /// <summary>
    /// Typed data set used to exchange the user labels with files: the tables Language (code,
    /// name, activated), Mnemonic (id, value) and Translation (language code, mnemonic id, value,
    /// language name), with the translations related to their mnemonic.
    /// </summary>
    [Serializable]
    public class UserLabelsDataSet : DataSet
    {
        private readonly LanguageDataTable _language;
        private readonly MnemonicDataTable _mnemonic;
        private readonly TranslationDataTable _translation;

        /// <summary>
        /// Creates the empty tables and their relation.
        /// </summary>
        public UserLabelsDataSet()
        {
            DataSetName = "UserLabelsDataSet";
            _language = new LanguageDataTable();
            _mnemonic = new MnemonicDataTable();
            _translation = new TranslationDataTable();
            Tables.Add(_language);
            Tables.Add(_mnemonic);
            Tables.Add(_translation);
            Relations.Add(new DataRelation("Mnemonic_Translation", _mnemonic.IdColumn, _translation.MnemonicIdColumn, true) { Nested = false });
        }

        /// <summary>
        /// Gets the languages.
        /// </summary>
        public LanguageDataTable Language
        {
            get { return _language; }
        }

        /// <summary>
        /// Gets the mnemonics.
        /// </summary>
        public MnemonicDataTable Mnemonic
        {
            get { return _mnemonic; }
        }

        /// <summary>
        /// Gets the translations.
        /// </summary>
        public TranslationDataTable Translation
        {
            get { return _translation; }
        }

        /// <summary>
        /// Fills a data set with the given languages of a configuration (all its languages when
        /// none is given) and every translation of those languages.
        /// </summary>
        public static UserLabelsDataSet CreateFromConfiguration(DisplayUserLabelsConfiguration configuration, UserLabelLanguageCode[] languageCodes)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            var dataSet = new UserLabelsDataSet();
            var languages = configuration.Languages
                .Where(language => languageCodes == null || languageCodes.Length == 0 || languageCodes.Contains(language.Code))
                .ToList();
            foreach (UserLabelLanguage language in languages)
            {
                dataSet.Language.AddLanguageRow((int)language.Code, language.Code.ToString(), language.IsActivated);
            }

            foreach (UserLabelTranslation translation in configuration.Translations)
            {
                MnemonicRow mnemonicRow = dataSet.Mnemonic.NewMnemonicRow();
                mnemonicRow.Value = translation.Mnemonic.Value;
                dataSet.Mnemonic.AddMnemonicRow(mnemonicRow);
                foreach (UserLabelLanguage language in languages)
                {
                    dataSet.Translation.AddTranslationRow((int)language.Code, mnemonicRow, translation[language.Code], language.Code.ToString());
                }
            }

            return dataSet;
        }

        /// <summary>
        /// Builds a configuration from a data set: its languages (activated as the data set says)
        /// and one translation for each mnemonic.
        /// </summary>
        public static DisplayUserLabelsConfiguration ConvertToUserLabelsConfiguration(UserLabelsDataSet dataSet)
        {
            if (dataSet == null)
            {
                throw new ArgumentNullException("dataSet");
            }

            var configuration = new DisplayUserLabelsConfiguration();
            configuration.Languages.Clear();
            foreach (LanguageRow languageRow in dataSet.Language)
            {
                var code = (UserLabelLanguageCode)languageRow.Code;
                if (configuration.Languages.Any(item => item.Code == code))
                {
                    continue;
                }
                configuration.Languages.Add(new UserLabelLanguage(code, languageRow.Name) { IsActivated = languageRow.IsActivated });
            }

            foreach (MnemonicRow mnemonicRow in dataSet.Mnemonic)
            {
                var translation = new UserLabelTranslation(mnemonicRow.Value);
                configuration.Translations.Add(translation);
                foreach (TranslationRow translationRow in mnemonicRow.GetTranslationRows())
                {
                    translation[(UserLabelLanguageCode)translationRow.LanguageCode] = translationRow.Value;
                }
            }

            return configuration;
        }

        #region Tables

        /// <summary>
        /// The Language table.
        /// </summary>
        [Serializable]
        public class LanguageDataTable : TypedTableBase<LanguageRow>
        {
            /// <summary>
            /// Creates the table and its columns.
            /// </summary>
            public LanguageDataTable()
            {
                TableName = "Language";
                CodeColumn = Columns.Add("Code", typeof(int));
                NameColumn = Columns.Add("Name", typeof(string));
                IsActivatedColumn = Columns.Add("IsActivated", typeof(bool));
                PrimaryKey = new[] { CodeColumn };
            }

            /// <summary>Gets the Code column.</summary>
            public DataColumn CodeColumn { get; private set; }

            /// <summary>Gets the Name column.</summary>
            public DataColumn NameColumn { get; private set; }

            /// <summary>Gets the IsActivated column.</summary>
            public DataColumn IsActivatedColumn { get; private set; }

            /// <summary>
            /// Adds a language.
            /// </summary>
            public LanguageRow AddLanguageRow(int code, string name, bool isActivated)
            {
                var row = (LanguageRow)NewRow();
                row.ItemArray = new object[] { code, name, isActivated };
                Rows.Add(row);
                return row;
            }

            /// <inheritdoc />
            protected override Type GetRowType()
            {
                return typeof(LanguageRow);
            }

            /// <inheritdoc />
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new LanguageRow(builder);
            }

            /// <inheritdoc />
            protected override DataTable CreateInstance()
            {
                return new LanguageDataTable();
            }
        }

        /// <summary>
        /// The Mnemonic table.
        /// </summary>
        [Serializable]
        public class MnemonicDataTable : TypedTableBase<MnemonicRow>
        {
            /// <summary>
            /// Creates the table and its columns; the id counts up from 0.
            /// </summary>
            public MnemonicDataTable()
            {
                TableName = "Mnemonic";
                IdColumn = Columns.Add("Id", typeof(int));
                IdColumn.AutoIncrement = true;
                IdColumn.AutoIncrementSeed = 0;
                IdColumn.AutoIncrementStep = 1;
                ValueColumn = Columns.Add("Value", typeof(string));
                PrimaryKey = new[] { IdColumn };
            }

            /// <summary>Gets the Id column.</summary>
            public DataColumn IdColumn { get; private set; }

            /// <summary>Gets the Value column.</summary>
            public DataColumn ValueColumn { get; private set; }

            /// <summary>
            /// Creates a mnemonic row not yet in the table.
            /// </summary>
            public MnemonicRow NewMnemonicRow()
            {
                return (MnemonicRow)NewRow();
            }

            /// <summary>
            /// Adds a mnemonic row.
            /// </summary>
            public void AddMnemonicRow(MnemonicRow row)
            {
                Rows.Add(row);
            }

            /// <inheritdoc />
            protected override Type GetRowType()
            {
                return typeof(MnemonicRow);
            }

            /// <inheritdoc />
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new MnemonicRow(builder);
            }

            /// <inheritdoc />
            protected override DataTable CreateInstance()
            {
                return new MnemonicDataTable();
            }
        }

        /// <summary>
        /// The Translation table.
        /// </summary>
        [Serializable]
        public class TranslationDataTable : TypedTableBase<TranslationRow>
        {
            /// <summary>
            /// Creates the table and its columns.
            /// </summary>
            public TranslationDataTable()
            {
                TableName = "Translation";
                LanguageCodeColumn = Columns.Add("LanguageCode", typeof(int));
                MnemonicIdColumn = Columns.Add("MnemonicId", typeof(int));
                ValueColumn = Columns.Add("Value", typeof(string));
                LanguageNameColumn = Columns.Add("LanguageName", typeof(string));
            }

            /// <summary>Gets the LanguageCode column.</summary>
            public DataColumn LanguageCodeColumn { get; private set; }

            /// <summary>Gets the MnemonicId column.</summary>
            public DataColumn MnemonicIdColumn { get; private set; }

            /// <summary>Gets the Value column.</summary>
            public DataColumn ValueColumn { get; private set; }

            /// <summary>Gets the LanguageName column.</summary>
            public DataColumn LanguageNameColumn { get; private set; }

            /// <summary>
            /// Adds the text of a mnemonic in a language.
            /// </summary>
            public TranslationRow AddTranslationRow(int languageCode, MnemonicRow mnemonicRow, string value, string languageName)
            {
                var row = (TranslationRow)NewRow();
                row.ItemArray = new object[] { languageCode, mnemonicRow.Id, value, languageName };
                Rows.Add(row);
                return row;
            }

            /// <inheritdoc />
            protected override Type GetRowType()
            {
                return typeof(TranslationRow);
            }

            /// <inheritdoc />
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new TranslationRow(builder);
            }

            /// <inheritdoc />
            protected override DataTable CreateInstance()
            {
                return new TranslationDataTable();
            }
        }

        #endregion

        #region Rows

        /// <summary>
        /// A row of the Language table.
        /// </summary>
        public class LanguageRow : DataRow
        {
            internal LanguageRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            /// <summary>Gets or sets the language code.</summary>
            public int Code
            {
                get { return (int)this["Code"]; }
                set { this["Code"] = value; }
            }

            /// <summary>Gets or sets the language name.</summary>
            public string Name
            {
                get { return this["Name"] as string; }
                set { this["Name"] = value; }
            }

            /// <summary>Gets or sets whether the language is activated.</summary>
            public bool IsActivated
            {
                get { return this["IsActivated"] is bool && (bool)this["IsActivated"]; }
                set { this["IsActivated"] = value; }
            }
        }

        /// <summary>
        /// A row of the Mnemonic table.
        /// </summary>
        public class MnemonicRow : DataRow
        {
            internal MnemonicRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            /// <summary>Gets the id.</summary>
            public int Id
            {
                get { return (int)this["Id"]; }
            }

            /// <summary>Gets or sets the mnemonic text.</summary>
            public string Value
            {
                get { return this["Value"] as string; }
                set { this["Value"] = value; }
            }

            /// <summary>
            /// Gets the translations of this mnemonic.
            /// </summary>
            public TranslationRow[] GetTranslationRows()
            {
                return GetChildRows("Mnemonic_Translation").Cast<TranslationRow>().ToArray();
            }
        }

        /// <summary>
        /// A row of the Translation table.
        /// </summary>
        public class TranslationRow : DataRow
        {
            internal TranslationRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            /// <summary>Gets or sets the language code.</summary>
            public int LanguageCode
            {
                get { return (int)this["LanguageCode"]; }
                set { this["LanguageCode"] = value; }
            }

            /// <summary>Gets or sets the text.</summary>
            public string Value
            {
                get { return this["Value"] as string; }
                set { this["Value"] = value; }
            }

            /// <summary>Gets or sets the language name.</summary>
            public string LanguageName
            {
                get { return this["LanguageName"] as string; }
                set { this["LanguageName"] = value; }
            }

            /// <summary>
            /// Gets the mnemonic text of this translation.
            /// </summary>
            public string Key
            {
                get
                {
                    DataRow parent = GetParentRow("Mnemonic_Translation");
                    return parent == null ? null : parent["Value"] as string;
                }
            }
        }

        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml;

using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Xml;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.LanguageModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido
{
	/// <summary>
	/// TwidoProjectHelper class
	/// </summary>
	public partial class TwidoProjectHelper
	{
		/// <summary>
		/// Gets project name without file extension.
		/// </summary>
		/// <param name="projectFileInfo">File info</param>
		/// <returns>Project name</returns>
		private static string GetProjectName(FileInfo projectFileInfo)
		{
			// Every occurrence of the extension text is removed, including any inside the base
			// name.
			return projectFileInfo.Name.Replace(projectFileInfo.Extension, string.Empty);
		}

		/// <summary>
		/// Decrypt the password in import function
		/// </summary>
		/// <param name="passwd">the passwd encrypted</param>
		/// <returns>the passwd decrypted</returns>
		public static string DecryptPasswd(string passwd)
		{
			char[] copyryteDefaultKey = new char[8] { 'P', 'L', 'A', 'C', 'E', 'H', 'O', 'L' };
			char[] passwordEncrypted = StringToBytes(passwd);
			List<char> listPasswordDecrypted = new List<char>();
			char passwordChar;

			if (passwordEncrypted.Length == 0)
			{
				return string.Empty;
			}

			// Exactly eight positions are processed, matching the eight-character key, so the
			// encrypted input is expected to hold at least eight values.
			for (int i = 0; i < 8; i++)
			{
				// Each decoded character is the encrypted value minus the key character at the
				// same position; a difference of zero is padding and is dropped rather than kept
				// as a NUL character.
				passwordChar = (char)(passwordEncrypted[i] - copyryteDefaultKey[i]);

				if (passwordChar != 0)
				{
				    listPasswordDecrypted.Add(passwordChar);
				}
			}

		    string decryptStr = new string(listPasswordDecrypted.ToArray());

			// if it's a TwidoSoft project ( less coding instructions)
			if (_isTwidoSoftProject)
			{
				// remove trailing spaces to fix TwidoSuite password's bugs
				return decryptStr.Trim();
			}

			return decryptStr;
		}

		/// <summary>
		/// Converts the encrypted password of twido to the byte array
		/// </summary>
		/// <param name="str">The password encrypted</param>
		/// <returns>The character array</returns>
		private static char[] StringToBytes(string str)
		{
			if (str.Length < 3)
			{
				return new char[0];
			}

			// Every three characters of the input form one decimal byte value, so a string of 24
			// characters yields 8 values; any one to two characters left over are still passed to
			// Substring. Strings shorter than 3 yield an empty array, which the caller treats as
			// no password.
			return Enumerable
			    .Range(0, str.Length)
			    .Where(x => x % 3 == 0)
			    .Select(x => Convert.ToChar(Convert.ToByte(str.Substring(x, 3), CultureInfo.InvariantCulture)))
			    .ToArray();
		}

		/// <summary>
		/// Retrieves project description.
		/// </summary>
		/// <param name="projectFileInfo">File info</param>
		/// <param name="projectDescriptor">The project descriptor</param>
		/// <returns>Project description</returns>
		public static Dictionary<string, string> RetrieveProjectDescription(FileInfo projectFileInfo, ProjectDescriptor projectDescriptor)
		{
			try
			{
				Dictionary<string, string> projectDescriptionDictionary = new Dictionary<string, string>();

				// Get project info file
				string infoProjectPath = projectFileInfo.FullName;

				if (File.Exists(infoProjectPath))
				{
					// Load XML
                    var infoProjectDoc = new XmlDocumentSecure();
                    using (TextReader textReader = new StreamReader(infoProjectPath))
					{
						// Load info project xml in twido *.twp to replace the end of the line character. It guarantees that the project description is not lost.
						string fileData = textReader.ReadToEnd();
						// Line endings are reduced to a single newline before parsing so that
						// multi-line fields such as the description keep their line breaks.
						string replacedFileData = fileData.Replace("\r\n", "\n");

						infoProjectDoc.LoadXml(replacedFileData);
					}

					// Iterate project info elements
					if (infoProjectDoc.DocumentElement != null)
					{
						foreach (XmlNode node in infoProjectDoc.DocumentElement.ChildNodes)
						{
							string nodeName = node.Name;

							switch (nodeName)
							{
								case "ProjectInfo":
									// A later ProjectInfo node replaces the dictionary built from
									// an earlier one.
									projectDescriptionDictionary = ParseProjectInfo(node);
									break;
							}
						}
					}
				}

				return projectDescriptionDictionary;
			}
			catch
			{
				// Any failure while reading or parsing yields an empty description instead of
				// aborting the import.
				return new Dictionary<string, string>();
			}
		}

		/// <summary>
		/// Retrieves the watch lists.
		/// </summary>
		/// <param name="watchListFileInfo">The watch list file info.</param>
		/// <param name="projectDescriptor">The project descriptor.</param>
		public static void RetrieveWatchLists(FileInfo watchListFileInfo, ProjectDescriptor projectDescriptor)
		{
            var tmpWatchListXmlDocument = new XmlDocumentSecure();

            // A read or parse failure leaves the document empty, and no watch list is then
            // created.
            try
			{
				using (TextReader textReader = new StreamReader(watchListFileInfo.FullName))
				{
					// Load tat (twido watch list) xml to replace the end of the line character.
					string fileData = textReader.ReadToEnd();
					string replacedFileData = fileData.Replace("\r\n", "\n");

					tmpWatchListXmlDocument.LoadXml(replacedFileData);
				}
			}
			catch (Exception)
			{
			}

			if (tmpWatchListXmlDocument.DocumentElement != null)
			{
				WatchListEntity wle = new WatchListEntity();
				// The watch list is named after its file name with the .tat extension removed.
				wle.Name = watchListFileInfo.Name.Replace(".tat", "");

				projectDescriptor.SoftwareConfiguration.WatchLists.Add(wle);

				foreach (XmlNode innerNode in tmpWatchListXmlDocument.DocumentElement.ChildNodes)
				{
					if (innerNode.Name.Equals("DataObject", StringComparison.Ordinal))
					{
						wle.WatchListItemEntities.Add(ParseDataObject(innerNode));
					}
				}
			}
		}

		/// <summary>
		/// Parses the data object object.
		/// </summary>
		/// <param name="node">The node.</param>
		/// <returns>The watch list item entity</returns>
		private static WatchListItemEntity ParseDataObject(XmlNode node)
		{
			string watchListAddress = string.Empty;

			foreach (XmlNode childNode in node)
			{
			    if (childNode.Name.Equals("DataAddress", StringComparison.Ordinal) &&
                    childNode.InnerText != "$")
                {
                    watchListAddress = TopologicalAdressingHelper.RemoveRackIndex(childNode.InnerText);
			    }
			}

			return new WatchListItemEntity { Address = watchListAddress };
		}

		/// <summary>
		/// Applies the memory allocation from mask.
		/// </summary>
		/// <param name="projectDescriptor">The project descriptor.</param>
		/// <param name="mask">The mask.</param>
		private static void ApplyMemoryAllocationFromMask(ProjectDescriptor projectDescriptor, int mask)
		{
			// Each bit from 0 to 9 switches one memory area to fixed allocation; cleared bits
			// leave that area's current setting unchanged.
			if (IsBitSet(mask, 0))
			{
				projectDescriptor.SoftwareConfiguration.MemoryWordsMemoryAllocation.Allocation = AllocationModeEnum.Fixed;
			}

			if (IsBitSet(mask, 1))
			{
				projectDescriptor.SoftwareConfiguration.ConstantWordsMemoryAllocation.Allocation = AllocationModeEnum.Fixed;
			}

			if (IsBitSet(mask, 2))
			{
				projectDescriptor.SoftwareConfiguration.TimersMemoryAllocation.Allocation = AllocationModeEnum.Fixed;
			}

			if (IsBitSet(mask, 3))
			{
				projectDescriptor.SoftwareConfiguration.CountersMemoryAllocation.Allocation = AllocationModeEnum.Fixed;
			}

			if (IsBitSet(mask, 4))
			{
				projectDescriptor.SoftwareConfiguration.RegistersMemoryAllocation.Allocation = AllocationModeEnum.Fixed;
			}

			if (IsBitSet(mask, 5))
			{
				projectDescriptor.SoftwareConfiguration.DrumsMemoryAllocation.Allocation = AllocationModeEnum.Fixed;
			}

			if (IsBitSet(mask, 6))
			{
				projectDescriptor.SoftwareConfiguration.SbrsMemoryAllocation.Allocation = AllocationModeEnum.Fixed;
			}

			if (IsBitSet(mask, 7))
			{
				projectDescriptor.SoftwareConfiguration.ScsMemoryAllocation.Allocation = AllocationModeEnum.Fixed;
			}

			if (IsBitSet(mask, 8))
			{
				projectDescriptor.SoftwareConfiguration.SchsMemoryAllocation.Allocation = AllocationModeEnum.Fixed;
			}

			if (IsBitSet(mask, 9))
			{
				projectDescriptor.SoftwareConfiguration.MemoryBitsMemoryAllocation.Allocation = AllocationModeEnum.Fixed;
			}
		}

		/// <summary>
		/// Parses the project info.
		/// </summary>
		/// <param name="node">The node.</param>
		/// <returns>The dictionary for parsed project info</returns>
		private static Dictionary<string, string> ParseProjectInfo(XmlNode node)
		{
			Dictionary<string, string> projectInfoDictionary = new Dictionary<string, string>();

			// Fields whose text is "$" are skipped and are absent from the dictionary.
			foreach (XmlNode childNode in node.Cast<XmlNode>().Where(childNode => childNode.InnerText != "$"))
			{
				switch (childNode.Name)
				{
					case "Comments":
                        projectInfoDictionary["desc"] = childNode.InnerText;
						break;
					case "Author":
                        projectInfoDictionary["author"] = childNode.InnerText;
						break;
					case "Index":
                        projectInfoDictionary["index"] = childNode.InnerText;
						break;
					case "Service":
                        projectInfoDictionary["service"] = childNode.InnerText;
						break;
					case "Owner":
                        projectInfoDictionary["owner"] = childNode.InnerText;
						break;
					case "Picture":
                        projectInfoDictionary["picture"] = childNode.InnerText;
						break;
				}
			}

			return projectInfoDictionary;
		}

		/// <summary>
		/// Parses the symbols table.
		/// </summary>
		/// <param name="node">The node.</param>
		private static void ParseSymbolsTable(XmlNode node)
		{
			// Retrieves all Symbol
			foreach (XmlNode symbolNode in node.ChildNodes)
			{
				if (symbolNode.Name == "Symbol")
				{
					ParseSymbol(symbolNode);
				}
			}
		}

		/// <summary>
		/// Normalize string by removing all additional whitespaces
		/// </summary>
		/// <param name="source">string to normalize</param>
		/// <returns>Normalized string</returns>
		private static string Normalize(string source)
		{
		    // Runs of whitespace collapse to a single space, and leading and trailing whitespace
		    // is removed.
		    return string.Join(" ", source.Split(whitespace, StringSplitOptions.RemoveEmptyEntries));
		}

		/// <summary>
		/// Gets the string in the localization of the string "stringToConvert". Detects in which code page the original string is located. If the
		/// code page is different that the product one, the string is convert to this code page.
		/// </summary>
		/// <param name="stringToConvert">String to convert.</param>
		/// <returns>string converted</returns>
		private static string GetLocalizedStringFromCodePage(string stringToConvert)
		{
			// When both code pages match, only trimming is applied and no byte conversion happens.
			if (_defaultEncoding.CodePage != _projectCodePage)
			{
				Encoding twidoWindowsEncoding = Encoding.GetEncoding(_projectCodePage);
				byte[] byteArray = _defaultEncoding.GetBytes(stringToConvert.Trim());
				string convertedString = twidoWindowsEncoding.GetString(byteArray);
				// The text is encoded with the product encoding and decoded with the project code
				// page, reinterpreting the same bytes under the project's character set.
				return string.IsNullOrEmpty(convertedString) ? string.Empty : convertedString.Trim();
			}
			else
			{
				return stringToConvert.Trim();
			}
		}

		/// <summary>
		/// Parses the symboldNode and save the data in "symbolNode" and "stepSymbolNode" dictionnaries
		/// </summary>
		/// <param name="symbolNode">The symboldNode.</param>
		private static void ParseSymbol(XmlNode symbolNode)
		{
			string address = string.Empty;
			string attribute = string.Empty;
			SymbolObject symbolObject = new SymbolObject();

			int index;
			// Symbols without a parsable, non-negative XAddress are dropped before any child node
			// is read.
			if (symbolNode == null || symbolNode["XAddress"] == null || !int.TryParse(symbolNode["XAddress"].InnerText, out index) || index < 0)
			{
				return;
			}

			symbolObject.Index = index;
			foreach (XmlNode childNode in symbolNode.ChildNodes)
			{
				// Retrieve symbol address
				if (childNode.Name == "Address")
				{
					address = TopologicalAdressingHelper.RemoveRackIndex(childNode.InnerText);

					// Necessary to correct the address syntax of Soft high speed counters objects which are called VFCx in Twido but are of type HSCx in SoMachine Basic.
					// Reminder SetOutput(VFCx...), SetFrequency(VFCx...)...
					if (address.Contains("VFC"))
					{
						// Every occurrence of VFC in the address is rewritten, so the replacement
						// also applies inside longer addresses.
						address = address.Replace("VFC", "HSC");
					}
				}

				// Retrieve symbol
				// Comment is retrieved to keep the compatibility with the older ".zef" projects.
				else if (childNode.Name == "SymbolName")
				{
					symbolObject.Symbol = GetLocalizedStringFromCodePage(childNode.InnerText);
				}
				else if (childNode.Name == "Comment" && childNode.InnerText != "$")
				{
					symbolObject.Comment = GetLocalizedStringFromCodePage(Normalize(childNode.InnerText));
				}
				// Retrieve Step Symbol attribute
				else if (childNode.Name == "Attribute" && childNode.InnerText != "$")
				{
					attribute = childNode.InnerText;
				}
			}

			if (!string.IsNullOrWhiteSpace(address))
			{
				if (!string.IsNullOrEmpty(attribute))
				{
					// Twido symbol step key/values are composed of symbol + "_" letter + step number. We have no issue to compose the symbol step address to build the key used in the catalog
					address += attribute;

					// The first symbol seen for an address wins; later duplicates are silently
					// ignored.
					if (!_stepSymbolsDictionary.ContainsKey(address))
					{
						_stepSymbolsDictionary.Add(address, symbolObject);
					}
				}
				else
				{
					if (!_symbolsDictionary.ContainsKey(address))
					{
						_symbolsDictionary.Add(address, symbolObject);
					}
				}
			}
		}

		/// <summary>
		/// Assigns the symbols to objects.
		/// </summary>
		/// <param name="projectDescriptor">The project descriptor.</param>
		/// <param name="instructionValidatorManager">The instruction validator manager.</param>
		private static void AssignSymbolsToObjects(ProjectDescriptor projectDescriptor, IInstructionValidatorManager instructionValidatorManager)
		{
			using (PlcObjects plcObjects = new PlcObjects(projectDescriptor, null))
			{
				Dictionary<string, SymbolObject> keywordSymbolsDictionary = new Dictionary<string, SymbolObject>();

				// assign symbols to object
				foreach (KeyValuePair<string, SymbolObject> symbolObject in _symbolsDictionary)
				{
					// Check if import symbol syntax is correct
					if (!OperandTypeHelpers.IsSymbol(symbolObject.Value.Symbol) ||
						!SymbolValidationHelper.IsValidSyntaxForSymbol(symbolObject.Value.Symbol))
					{
						_report.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(CultureInfo.CurrentCulture, LocalizationResources.TwidoSymbolInvalidSyntaxError, symbolObject.Value.Symbol, symbolObject.Key), true));
						continue;
					}

					string importedSymbol = symbolObject.Value.Symbol;

					// check KeyWords for imported symbol
					if (instructionValidatorManager.IsKeyWord(importedSymbol))
					{
						// Keyword symbols are set aside and handled after all regular and step
						// symbols, so the renamed symbol that replaces them cannot collide with
						// one assigned later.
						keywordSymbolsDictionary.Add(symbolObject.Key, symbolObject.Value);
						continue;
					}

					string objectAddress = symbolObject.Key;
					BasePlcObject o = plcObjects.GetPlcObject(objectAddress, false, true);
					if (o != null)
					{
						o.Symbol = symbolObject.Value.Symbol;
						o.Comment = symbolObject.Value.Comment;

						// The symbol is assigned unchanged on this path, so this comparison only
						// differs if the assignment alters it.
						if (string.CompareOrdinal(symbolObject.Value.Symbol, importedSymbol) != 0)
						{
							_report.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(CultureInfo.CurrentCulture, LocalizationResources.TwidoSymbolKeyWordError, importedSymbol, symbolObject.Key, symbolObject.Value.Symbol), true));
						}
					}
				}

				// assign step symbols to object (As SoMachineBasic don't take into account step symbols we creat one custom symbols for each step symbol
				foreach (KeyValuePair<string, SymbolObject> symbolObject in _stepSymbolsDictionary)
				{
					// Check if import symbol syntax is correct
					if (!OperandTypeHelpers.IsSymbol(symbolObject.Value.Symbol) ||
						!SymbolValidationHelper.IsValidSyntaxForSymbol(symbolObject.Value.Symbol))
					{
						_report.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(CultureInfo.CurrentCulture, LocalizationResources.TwidoSymbolInvalidSyntaxError, symbolObject.Value.Symbol, symbolObject.Key), true));
						continue;
					}

					if (instructionValidatorManager.IsKeyWord(symbolObject.Value.Symbol))
					{
						keywordSymbolsDictionary.Add(symbolObject.Key, symbolObject.Value);
						continue;
					}

					string objectAddress = symbolObject.Key;
					// A step symbol is only created when its address resolves to an existing
					// object; unresolved addresses are dropped without a report.
					BasePlcObject o = plcObjects.GetPlcObject(objectAddress, false, true);
					if (o != null)
					{
						var customSymbol = new CustomSymbol();
						customSymbol.Address = objectAddress;
						customSymbol.Symbol = symbolObject.Value.Symbol;
						customSymbol.Comment = symbolObject.Value.Comment;
						// The index is the count before adding, so custom symbols get consecutive
						// indexes starting from the existing count.
						customSymbol.Index = projectDescriptor.SoftwareConfiguration.CustomSymbols.Count;

						projectDescriptor.SoftwareConfiguration.CustomSymbols.Add(customSymbol);
					}
				}

				// assign keyWord'd symbols to object
				foreach (KeyValuePair<string, SymbolObject> symbolObject in keywordSymbolsDictionary)
				{
					// A new symbol is derived from the keyword and the current objects, and the
					// change is reported when it differs from the imported name.
					string symbol = PlcHelper.GetNewSymbol(plcObjects, symbolObject.Value.Symbol);
					string objectAddress = symbolObject.Key;
					BasePlcObject o = plcObjects.GetPlcObject(objectAddress, false, true);
					if (o != null)
					{
						o.Symbol = symbol;
						o.Comment = symbolObject.Value.Comment;
						if (string.CompareOrdinal(symbolObject.Value.Symbol, symbol) != 0)
						{
							_report.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(CultureInfo.CurrentCulture, LocalizationResources.TwidoSymbolKeyWordError, symbolObject.Value.Symbol, symbolObject.Key, symbol), true));
						}
					}
				}
			}
		}

		/// <summary>
		/// Parses the constants table.
		/// </summary>
		/// <param name="projectDescriptor">The project descriptor.</param>
		/// <param name="node">The node.</param>
		private static void ParseConstantsTable(ProjectDescriptor projectDescriptor, XmlNode node)
		{
			// Retrieves all ConstantWords
			foreach (XmlNode constantWordNode in node.ChildNodes)
			{
				if (constantWordNode.Name == "ConstantWord")
				{
					ParseConstantWord(projectDescriptor, constantWordNode);
				}
			}
		}
        
		private static void ParseModemInfo(ProjectDescriptor projectDescriptor, XmlNode node, Tuple<string, string> modemNameSlnb)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				if (childNode.Name == "HAYES_INIT_COMMAND")
				{
					// The modem is only applied when both the modem name and the serial line
					// number are present.
					if ((modemNameSlnb != null)&& !string.IsNullOrEmpty(modemNameSlnb.Item1) &&!string.IsNullOrEmpty(modemNameSlnb.Item2)) //still has modem reference
					{
						SerialLineEntity serialLine = projectDescriptor.HardwareConfiguration.Plc.SerialLineConfiguration;
						// Line 2 falls back to the main serial line when no SL2 entity exists.
						if (modemNameSlnb.Item2 == "2")
						{
							SerialLineEntity sl2ConfEntity = projectDescriptor.HardwareConfiguration.Plc.GetSL2Entity();
							if (sl2ConfEntity != null)
							{
								serialLine = sl2ConfEntity;
							}
						}
                        // A modem on line 2 is only kept when the management level supports it;
                        // otherwise its removal is reported.
                        if ((modemNameSlnb.Item2 == "1" || (projectDescriptor.ManagementLevel.SupportsModemOnSL2() && modemNameSlnb.Item2 == "2")) && serialLine != null)
                        {
                            // A value of "$" marks an empty field in these files and leaves the
                            // existing init command in place.
                            if (!string.IsNullOrEmpty(childNode.InnerText) && childNode.InnerText != "$" )
                            {
                                serialLine.InitCommand = childNode.InnerText;
                            }
                            // Names containing SR2 map to a known modem reference; all others
                            // become the generic modem, with a report unless the name already
                            // reads as generic.
                            if (modemNameSlnb.Item1.Contains("SR2"))
                            {
                                serialLine.ModemReference = PlcHelper.GetModemReferenceFromId("101a 001f");
                            }
                            else
                            {
                                if (!modemNameSlnb.Item1.Contains("eneric"))
                                {
                                    _report.Add(new ReportMessage(DeviceMessageLevel.Info, String.Format(LocalizationResources.ModemChangedToGeneric, modemNameSlnb.Item1), true));
                                }

                                serialLine.ModemReference = "Generic Modem";  //generic modem if not supported
                            }
                        }
                        else
                        {
                            if (modemNameSlnb.Item2 == "2")
                            {
                                _report.Add(new ReportMessage(DeviceMessageLevel.Info, String.Format(LocalizationResources.ModemSL2ConfRemoved, modemNameSlnb.Item1), true));
                            }
                        }
					}
				}
			}
		}

		/// <summary>
		/// Parses the constant word.
		/// </summary>
		/// <param name="projectDescriptor">The project descriptor.</param>
		/// <param name="node">The node.</param>
		private static void ParseConstantWord(ProjectDescriptor projectDescriptor, XmlNode node)
		{
			string kwIndex = string.Empty;
			string kwValue = string.Empty;

			foreach (XmlNode childNode in node.ChildNodes)
			{
				if (childNode.Name == "KWIndex")
				{
					kwIndex = childNode.InnerText;
				}
				else if (childNode.Name == "KWValue")
				{
					kwValue = childNode.InnerText;
				}
			}

		    int index;
		    ushort value;
			// A constant word whose index or value fails to parse is skipped entirely.
			if (int.TryParse(kwIndex, out index) && ushort.TryParse(kwValue, out value))
			{
				// An index outside the existing constant word table is ignored without any report,
				// so the table is never grown by the import.
				if (index >= 0 && index < projectDescriptor.SoftwareConfiguration.ConstantWords.Count)
				{
					// The stored value is read as unsigned so that values from 32768 to 65535
					// parse, then reinterpreted bit for bit as signed; for example 65535 becomes
					// -1 and 32768 becomes -32768.
					projectDescriptor.SoftwareConfiguration.ConstantWords[index].Value = BitConverter.ToInt16(BitConverter.GetBytes(value), 0);
					// Memory is refreshed after every constant word write so allocation follows
					// the highest index that has been used.
					MemoryManagementHelper.RefreshMemoryAfterWordEdition(projectDescriptor.SoftwareConfiguration, index, true, true, true);
				}
			}
		}

		/// <summary>
		/// Parses the swObject list.
		/// </summary>
		/// <param name="projectFileInfo">The project file info.</param>
		/// <param name="projectDescriptor">The project descriptor.</param>
		/// <param name="node">The node.</param>
		/// <param name="loadHardwareConfig">if set to <c>true</c> [load hardware config].</param>
		private static void ParseSwObjectList(FileInfo projectFileInfo, ProjectDescriptor projectDescriptor, XmlNode node, bool loadHardwareConfig)
		{
			// The module list is cleared first so modules from a previous import are not carried
			// over.
			_tempModules.Clear();

			// Retrieves all swObjects for expansion and cartridges
			foreach (XmlNode childNode in node.ChildNodes)
			{
			    ParseSwObjectForExpansionsAndCartridges(projectDescriptor, childNode, loadHardwareConfig);
			}

			// Load devices if changed before
			LoadDevices(projectDescriptor, loadHardwareConfig, _tm2Replacement);

			// Retrieves all swObjects
			int ioScannerIndex = 0;

			foreach (XmlNode childNode in node.ChildNodes)
			{
				ParseSwObject(projectFileInfo, projectDescriptor, childNode, ref ioScannerIndex);
			}

			// Thresholds are adjusted after all software objects are parsed, since the counters
			// are filled in by that pass.
			AdjustThesholdsIfNeeded(projectDescriptor);

			// Disable this part if the project comes from upload to avoid to modify the imported twido configuration
			// conversion changes imported settings in SoMachine Basic in manual mode
			if (!_fromUpload)
			{
				AdjustFrequencyMetersIfNeeded(projectDescriptor);
			}
		}

		/// <summary>
		/// Adjusts the FrequencyMeters to DoubleWord if needed.
		/// </summary>
		/// <param name="projectDescriptor">The project descriptor.</param>
		private static void AdjustFrequencyMetersIfNeeded(ProjectDescriptor projectDescriptor)
		{
			foreach (var freqMeterHsc in projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters.Where(h=> h.Type == HscTypeEnum.FrequencyMeter))
			{
				// Search VDx
				string addressVd = freqMeterHsc.Address + ".VD";

				// Search PDx ~ case where PDx is used instead of VDx
				string addressPd = freqMeterHsc.Address + ".PD";

                foreach (IlLadderPou pou in projectDescriptor.SoftwareConfiguration.MastPous.OfType<IlLadderPou>().Concat(projectDescriptor.SoftwareConfiguration.AllSubroutines))
				{
					foreach (RungEntity rungEntity in pou.RungEntities)
					{
						foreach (InstructionLineEntity instructionLine in rungEntity.InstructionLines)
						{
							// A plain substring match on VD or PD of the counter address is enough
							// to switch it to double word.
							if (instructionLine.InstructionLine.Contains(addressVd) || instructionLine.InstructionLine.Contains(addressPd))
							{
								freqMeterHsc.UseDoubleWord = true;
								// The break only leaves the current rung; the remaining rungs and
								// programs are still scanned, which does not change the outcome
								// once the flag is set.
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Adjusts the thesholds if needed.
		/// </summary>
		/// <param name="projectDescriptor">The project descriptor.</param>
		private static void AdjustThesholdsIfNeeded(ProjectDescriptor projectDescriptor)
		{
			foreach (HighSpeedCounter hscMod in projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters)
			{
				// Threshold 1 or 2 cannot be set with the same value
				if ((hscMod.Type != HscTypeEnum.None) && (hscMod.Type != HscTypeEnum.FrequencyMeter))
				{
					// Both thresholds holding the same value is the only case handled; any other
					// pair is left as imported.
					if ((hscMod.Thresholds[0].ThresholdValue == hscMod.Thresholds[1].ThresholdValue))
					{
						// The values are only rewritten to 1 and 2 when neither threshold triggers
						// an event and no reflex output is active, because moving them would
						// otherwise change behaviour; in every other case an error is reported
						// instead.
						if (hscMod.Thresholds[0].ThresholdType == TriggerEventTypeEnum.None && hscMod.Thresholds[1].ThresholdType == TriggerEventTypeEnum.None
							&& !hscMod.ReflexOutputs[0].Activated && !(hscMod.ReflexOutputs.Count > 1 && hscMod.ReflexOutputs[1].Activated))
						{
							hscMod.Thresholds[0].ThresholdValue = 1;
							hscMod.Thresholds[1].ThresholdValue = 2;

							_report.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(CultureInfo.CurrentCulture, LocalizationResources.TwidoThesholdsChanged, hscMod.Address), true));
						}
						else
						{
							_report.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(CultureInfo.CurrentCulture, LocalizationResources.TwidoThesholdsError, hscMod.Address), true));
						}
					}
				}
			}
		}
	}
}

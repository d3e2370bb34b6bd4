/*
 * Supplies the column layouts for printed project tables built with DevExpress XtraReports. Each
 * format property builds a new list of CellFormatOptions, and each entry gives one column its
 * header, row property name, width and alignment. GetSoftwareFormatOptions picks a list from a
 * program tree item type. GetHardwareFormatOptions picks one from a device type and editor view,
 * using the descriptor it is passed. Several motion layouts are built by putting the shared
 * PTOFormat columns first and a block-specific tail after them. Some headers are read from the
 * current project in the application context at the moment a list is built, so one list can get
 * different headers on different calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using DevExpress.XtraReports.UI;
using DevExpress.XtraPrinting;
using KEditor = JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ConfigurationViewType;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils
{

    /// <summary>
    /// Static, stateless collection of layout constants and column-format builders. Every
    /// list-returning member builds its result when it is called, so callers own what they get and
    /// may add, remove or reorder columns without affecting any later call. Widths are plain
    /// numbers in the same units that XtraReports controls use elsewhere. Most tables give one
    /// column WidthPercent and fixed widths to the others. PropertyName values are string literals,
    /// so the compiler never checks them against the row types they are meant to match.
    /// </summary>
    public static class KReport
    {

        /// <summary>
        /// Vertical layout sizes offered to other report-building code. They are compile-time
        /// constants, so every use is replaced by the literal value when the using code is
        /// compiled.
        /// </summary>
        internal const float TitleHeight = 33f;
        /// <summary>
        /// Unlike its internal neighbours, this one is public. A public const is copied into any
        /// other assembly that reads it, so a new value reaches that assembly only after it is
        /// recompiled.
        /// </summary>
        public const float LabelHeight = 23f;
        internal const float SpaceHeight = 10f;

        /// <summary>
        /// Height of one table row. For example, ten rows at this height take 180 units.
        /// </summary>
        internal const float TableRowHeight = 18f;

        /// <summary>
        /// Fixed height constants for other parts of the report. Because they are float, sums with
        /// the other float constants stay float without a cast.
        /// </summary>
        internal const float ControllerHeight = 135f;
        internal const float BeforeTitle2Space = 20f;
        /// <summary>
        /// Declared as double while its neighbours are float. Adding it to a float gives a double,
        /// so storing the result in a float field needs an explicit cast.
        /// </summary>
        internal const double ArrowHeight = 34;

        /// <summary>
        /// Private backing value for KeyColumnFixedWidth. DrumFormat splits this width between its
        /// two key columns.
        /// </summary>
        private const float KEY_COLUMN_FIXED_WIDTH = 125f;

        /// <summary>
        /// Width of the "Used" check column at the start of most tables. RtcFormat uses 50 instead,
        /// and HaltPtoFormat and HomePtoFormat1 repeat 63 as a literal for their first column.
        /// </summary>
        internal const int UsedSize = 63;
        /// <summary>
        /// Width used for Address columns in the CPU digital output layouts, in
        /// NoCpuDigitalOutputsWithoutFallbackFormat, and for both Address and Inputs in
        /// FastCounterFormat. Other layouts write their own literal address widths, such as 62, 72,
        /// 100 or 150.
        /// </summary>
        internal const int AddressSize = 62;

        #region Calculate width

        /// <summary>
        /// Read-only access to the private key width. Callers read the value through a getter
        /// instead of copying a const, so changing KEY_COLUMN_FIXED_WIDTH takes effect wherever
        /// this property is read.
        /// </summary>
        internal static float KeyColumnFixedWidth
        {
            get
            {
                return KEY_COLUMN_FIXED_WIDTH;
            }
        }

        /// <summary>
        /// Chooses the header text for FallbackValue columns from the project that is open when it
        /// is read. It is read each time a format that uses it is built, so a header reflects
        /// project settings at that moment.
        /// </summary>
        internal static string DisplayMaintainValuesColumn
        {
            get
            {
                // There is no null check, so reading this property with no current project throws
                // a NullReferenceException instead of falling back to a default header.
                ProjectDescriptor project = SoMachineBasicContext.Instance.CurrentProject;
                // Both conditions must hold to get the MaintainValue header. For example, if
                // MaintainOnFallback is true but the project's management level fails
                // SupportsFallbackOnMaintain, the header is FallbackValue. The && also skips the
                // management-level check whenever MaintainOnFallback is false.
                return project.SoftwareConfiguration.CpuBehavior.MaintainOnFallback
                      && JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsFallbackOnMaintain(project.ManagementLevel)
                       ? LocalizationResources.MaintainValue
                       : LocalizationResources.FallbackValue;
            }
        }

        #endregion

        #region Version
        /// <summary>
        /// Returns the same literal on every call. Nothing here derives it from the project or the
        /// assembly.
        /// </summary>
        internal static string Version
        {
            get
            {
                return "14.2";
            }
        }
        #endregion

        /// <summary>
        /// Four-column layout shared by many item types, both through direct switch cases and
        /// through aliases such as GrafcetFormat, MsgFormat and HoldingRegisterFormat. The fixed
        /// widths are 63 + 100 + 155 = 318, and the Comment column is sized by WidthPercent.
        /// </summary>
        internal static List<CellFormatOptions> BasePlcObjectFormat
        {
            get
            {
                // A new list, with new option objects, is built on every read. That is why the
                // aliases that return this property never share instances with each other.
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        // Only the Used column is centred. Address, Symbol and Comment are
                        // left-aligned. All four use the table-content font.
                        Alignment = TextAlignment.MiddleCenter,
                        Font = ReportFont.TableContent,
                        Width = UsedSize,
                        PropertyName = "Used",
                        Header = LocalizationResources.Used
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 100,
                        PropertyName = "Address",
                        Header = LocalizationResources.Address

                    }, new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 155,
                        PropertyName = "Symbol",
                        Header = LocalizationResources.Symbol
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        WidthPercent = 1,
                        PropertyName = "Comment",
                        Header = LocalizationResources.Comment
                    }
                };
            }
        }

        /// <summary>
        /// Same four columns as BasePlcObjectFormat, but the Address column is 150 wide instead of
        /// 100. The fixed widths add up to 63 + 150 + 155 = 368.
        /// </summary>
        internal static List<CellFormatOptions> COMFormat
        {
            get
            {
                // Built anew on each read, like the other formats, so changes to the returned list
                // stay with the caller.
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleCenter,
                        Font = ReportFont.TableContent,
                        Width = UsedSize,
                        PropertyName = "Used",
                        Header = LocalizationResources.Used
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 150,
                        PropertyName = "Address",
                        Header = LocalizationResources.Address

                    }, new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 155,
                        PropertyName = "Symbol",
                        Header = LocalizationResources.Symbol
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        WidthPercent = 1,
                        PropertyName = "Comment",
                        Header = LocalizationResources.Comment
                    }
                };
            }
        }

        /// <summary>
        /// Seven-column layout for read-variable blocks. Unlike the object tables it has no Used,
        /// Symbol or Comment column. The fixed widths add up to 120 + 30 + 70 + 220 + 60 + 60 =
        /// 560, and IndexData takes WidthPercent.
        /// </summary>
        internal static List<CellFormatOptions> ComReadDetailFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        // These headers are string literals, not LocalizationResources entries, so
                        // they print the same text whatever UI language is active.
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 120,
                        Header = "Link",
                        PropertyName = "Link"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 30,
                        Header = "Id",
                        PropertyName = "RemoteDeviceId"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 70,
                        Header = "Timeout",
                        PropertyName = "Timeout"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 220,
                        Header = "ObjType",
                        PropertyName = "ObjType"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 60,
                        Header = "FirstObj",
                        PropertyName = "FirstObj"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 60,
                        Header = "Quantity",
                        PropertyName = "Quantity"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        WidthPercent = 1,
                        Header = "IndexData",
                        PropertyName = "IndexData"
                    },
                };
            }
        }

        /// <summary>
        /// Uses exactly the read-detail columns. Each read still returns a separate list, because
        /// ComReadDetailFormat builds a new one every time.
        /// </summary>
        internal static List<CellFormatOptions> ComWriteDetailFormat
        {
            get
            {
                return ComReadDetailFormat;
            }
        }

        /// <summary>
        /// Five-column prefix that many motion-block layouts start with. GetSoftwareFormatOptions
        /// returns it alone for blocks with no extra fields and puts it before a block-specific
        /// tail for the others. The fixed widths add up to 63 + 180 + 185 + 100 = 528, and Comment
        /// takes WidthPercent.
        /// </summary>
        internal static List<CellFormatOptions> PTOFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        // The Axis column further down has a literal header, while the other four
                        // headers come from LocalizationResources.
                        Alignment = TextAlignment.MiddleCenter,
                        Font = ReportFont.TableContent,
                        Width = UsedSize,
                        PropertyName = "Used",
                        Header = LocalizationResources.Used
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 180,
                        PropertyName = "Address",
                        Header = LocalizationResources.Address

                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 185,
                        PropertyName = "Symbol",
                        Header = LocalizationResources.Symbol
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 100,
                        PropertyName = "Axis",
                        Header = "Axis"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        WidthPercent = 1,
                        PropertyName = "Comment",
                        Header = LocalizationResources.Comment
                    }
                };
            }
        }

        /// <summary>
        /// Seven columns for analog inputs on CPUs, cartridges and modules. No Font is set, so each
        /// cell keeps whatever default CellFormatOptions gives. The Used column binds "IsUsed",
        /// where the object tables bind "Used". The fixed widths add up to 63 + 72 + 111 + 90 + 60
        /// + 100 = 496, and Sampling takes WidthPercent.
        /// </summary>
        internal static List<CellFormatOptions> AnalogInputsFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        // Initializer order differs from the font-setting formats, but each
                        // property is still set once, so only the values matter.
                        Header = LocalizationResources.Used,
                        Width = UsedSize,
                        Alignment = TextAlignment.MiddleCenter,
                        PropertyName = "IsUsed"
                    },
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.Address,
                        Width = 72,
                        Alignment = TextAlignment.MiddleLeft,
                        PropertyName = "Address"
                    },
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.Type,
                        Width = 111,
                        Alignment = TextAlignment.MiddleLeft,
                        PropertyName = "Type"
                    },
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.Scope,
                        Width = 90,
                        Alignment = TextAlignment.MiddleLeft,
                        PropertyName = "Scope"
                    },
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.Range,
                        Width = 60,
                        Alignment = TextAlignment.MiddleLeft,
                        PropertyName = "Range"
                    },
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.Filter,
                        Width = 100,
                        Alignment = TextAlignment.MiddleCenter,
                        PropertyName = "Filter"
                    },
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.Sampling,
                        WidthPercent = 1,
                        Alignment = TextAlignment.MiddleLeft,
                        PropertyName = "Sampling"
                    }
                };
            }
        }

        /// <summary>
        /// Analog-output layout returned when the descriptor's MaintainOnFallback is false. It adds
        /// a 135-wide FallbackValue column whose header is always the FallbackValue resource,
        /// because it does not go through DisplayMaintainValuesColumn. The fixed widths add up to
        /// 63 + 72 + 111 + 73 + 105 + 135 = 559, and Units takes WidthPercent.
        /// </summary>
        internal static List<CellFormatOptions> AnalogOutputWithFallbackFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        // The first five columns match AnalogOutputWithoutFallbackFormat exactly,
                        // so the two variants differ only by the FallbackValue column.
                        Header = LocalizationResources.Used,
                        Width = UsedSize,
                        Alignment = TextAlignment.MiddleCenter,
                        PropertyName = "IsUsed"
                    },
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.Address,
                        Width = 72,
                        Alignment = TextAlignment.MiddleLeft,
                        PropertyName = "Address"
                    },
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.Type,
                        Width = 111,
                        Alignment = TextAlignment.MiddleLeft,
                        PropertyName = "Type"
                    },
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.Scope,
                        Width = 73,
                        Alignment = TextAlignment.MiddleLeft,
                        PropertyName = "Scope"
                    },
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.Range,
                        Width = 105,
                        Alignment = TextAlignment.MiddleLeft,
                        PropertyName = "Range"
                    },
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.FallbackValue,
                        Width = 135,
                        Alignment = TextAlignment.MiddleLeft,
                        PropertyName = "FallbackValue"
                    },
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.Units,
                        WidthPercent = 1,
                        Alignment = TextAlignment.MiddleLeft,
                        PropertyName = "Units"
                    }
                };
            }
        }

        /// <summary>
        /// Analog-output layout returned when MaintainOnFallback is true. It is the fallback
        /// variant without the FallbackValue column, six columns with 559 - 135 = 424 of fixed
        /// width.
        /// </summary>
        internal static List<CellFormatOptions> AnalogOutputWithoutFallbackFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.Used,
                        Width = UsedSize,
                        Alignment = TextAlignment.MiddleCenter,
                        PropertyName = "IsUsed"
                    },
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.Address,
                        Width = 72,
                        Alignment = TextAlignment.MiddleLeft,
                        PropertyName = "Address"
                    },
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.Type,
                        Width = 111,
                        Alignment = TextAlignment.MiddleLeft,
                        PropertyName = "Type"
                    },
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.Scope,
                        Width = 73,
                        Alignment = TextAlignment.MiddleLeft,
                        PropertyName = "Scope"
                    },
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.Range,
                        Width = 105,
                        Alignment = TextAlignment.MiddleLeft,
                        PropertyName = "Range"
                    },
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.Units,
                        WidthPercent = 1,
                        Alignment = TextAlignment.MiddleLeft,
                        PropertyName = "Units"
                    }
                };
            }
        }

        /// <summary>
        /// Six-column layout for send/receive message blocks. It has no Used, Symbol or Comment
        /// column and uses literal headers. The fixed widths add up to 120 + 70 + 100 + 100 + 100 =
        /// 490, and BufferToRecv takes WidthPercent.
        /// </summary>
        internal static List<CellFormatOptions> ComSendRecvMsgBasicFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        // The "Link" column is 120 wide and "Timeout" 70, the same as in
                        // ComReadDetailFormat, so those columns line up with the read layout.
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 120,
                        Header = "Link",
                        PropertyName = "Link"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 70,
                        Header = "Timeout",
                        PropertyName = "Timeout"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 100,
                        Header = "QuantityToSend",
                        PropertyName = "QuantityToSend"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 100,
                        Header = "BufferToSend",
                        PropertyName = "BufferToSend"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 100,
                        Header = "SizeRecvBuffer",
                        PropertyName = "SizeRecvBuffer"
                    },
                    new CellFormatOptions
                    { 
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        WidthPercent = 1,
                        Header = "BufferToRecv",
                        PropertyName = "BufferToRecv"
                    }
                };
            }
        }

        /// <summary>
        /// Six-column SMS layout. "Link" keeps a literal header, while the other headers come from
        /// LocalizationResources. The fixed widths add up to 120 + 70 + 60 + 130 + 130 = 510, and
        /// MaskPhone takes WidthPercent.
        /// </summary>
        internal static List<CellFormatOptions> ComSendRecvSmsBasicFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                   new CellFormatOptions
                    {
                        // Same Link column as the message layout. The Timeout header below is
                        // localized here but literal in ComSendRecvMsgBasicFormat.
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 120,
                        Header = "Link",
                        PropertyName = "Link"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 70,
                        Header = LocalizationResources.headerFBComTimeout,
                            PropertyName = "Timeout"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 60,
                        Header = LocalizationResources.headerSMSIndex,
                        PropertyName = "TableIndex"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 130,
                        Header = LocalizationResources.headerSMSVAD,
                        PropertyName = "ValueA"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 130,
                        Header = LocalizationResources.headerSMSVBD,
                        PropertyName = "ValueB"
                    },
                    new CellFormatOptions
                    { 
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        WidthPercent = 1,
                        Header = LocalizationResources.headerSMSMaskPhone,
                        PropertyName = "MaskPhone"
                    }
                };
            }
        }

        /// <summary>
        /// One WidthPercent column bound to "Value". The phone, command and message lists below
        /// differ only in their header resource, so they can hold any string rows that expose a
        /// Value property.
        /// </summary>
        internal static List<CellFormatOptions> SendRecvPhonesFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        WidthPercent = 1,
                        PropertyName = "Value",
                        Header = LocalizationResources.tabPhoneNumbers
                    }
                };
            }
        }

        /// <summary>
        /// Same single "Value" column, with the commands header.
        /// </summary>
        internal static List<CellFormatOptions> SendRecvCommandsFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        WidthPercent = 1,
                        PropertyName = "Value",
                        Header = LocalizationResources.tabCommands
                    }
                };
            }
        }

        /// <summary>
        /// Same single "Value" column, with the messages header.
        /// </summary>
        internal static List<CellFormatOptions> SendRecvMessagesFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        WidthPercent = 1,
                        PropertyName = "Value",
                        Header = LocalizationResources.tabMessages
                    }
                };
            }
        }

        /// <summary>
        /// Joins the two halves into one list. WriteReadVarBasicFormat1 gives four columns and
        /// WriteReadVarBasicFormat2 gives six, so the result has ten, in that order. Each half
        /// keeps its own WidthPercent column.
        /// </summary>
        internal static List<CellFormatOptions> WriteReadVarBasicFormat
        {
            get
            {
                // The List copy constructor copies the entries from the Format1 getter's fresh
                // list. AddRange then adds Format2's entries, so the result is a third list the
                // caller owns.
                List<CellFormatOptions> blockFormat = new List<CellFormatOptions>(WriteReadVarBasicFormat1);
                blockFormat.AddRange(WriteReadVarBasicFormat2);
                return blockFormat;
            }
        }

        /// <summary>
        /// First half of the write/read layout, with the same Link, Id and Timeout widths as
        /// ComReadDetailFormat. ObjType takes WidthPercent here instead of the fixed 220 it has
        /// there. The fixed part is 120 + 30 + 70 = 220.
        /// </summary>
        internal static List<CellFormatOptions> WriteReadVarBasicFormat1
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 120,
                        Header = "Link",
                        PropertyName = "Link"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 30,
                        Header = "Id",
                        PropertyName = "RemoteDeviceId"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 70,
                        Header = "Timeout",
                        PropertyName = "Timeout"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        WidthPercent = 1,
                        Header = "ObjType",
                        PropertyName = "ObjType"
                    }
                };
            }
        }

        /// <summary>
        /// Second half of the write/read layout, with the write and read sides side by side. The
        /// fixed widths add up to 90 + 120 + 100 + 90 + 120 = 520, and IndexDataIn takes
        /// WidthPercent.
        /// </summary>
        internal static List<CellFormatOptions> WriteReadVarBasicFormat2
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 90,
                        Header = "FirstWriteObj",
                        PropertyName = "FirstWriteObj"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 120,
                        Header = "WriteQuantity",
                        PropertyName = "WriteQuantity"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 100,
                        Header = "IndexDataOut",
                        PropertyName = "IndexDataOut"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 90,
                        Header = "FirstReadObj",
                        PropertyName = "FirstReadObj"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 120,
                        Header = "ReadQuantity",
                        PropertyName = "ReadQuantity"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        WidthPercent = 1,
                        Header = "IndexDataIn",
                        PropertyName = "IndexDataIn"
                    }

                };
            }
        }

        /// <summary>
        /// Six-column layout for constant words. It adds an "EquUsed" column after Used and a Value
        /// column before Comment. The widths come from a local array by index, so editing the array
        /// changes the columns that read those indices.
        /// </summary>
        internal static List<CellFormatOptions> ConstantWordFormat
        {
            get
            {
                // Integer literals and the int constant UsedSize are converted to float when the
                // array is built. The fixed columns read indices 0 to 4: 63 + 115 + 60 + 155 + 91
                // = 484.
                float[] width =
                {
                    UsedSize,
                    115,
                    60,
                    155,
                    91,
                    74,
                    1
                };
                // Each entry below picks its width by position in the array. Moving an array
                // element without changing the indices changes which column gets that width.
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleCenter,
                        Font = ReportFont.TableContent,
                        Width = width[0],
                        PropertyName = "Used",
                        Header = LocalizationResources.Used
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleCenter,
                        Font =  ReportFont.TableContent,
                        Width = width[1],
                        PropertyName = "EquUsed",
                        Header = LocalizationResources.headerEquUsed
                    }, 
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = width[2],
                        PropertyName = "Address",
                        Header = LocalizationResources.Address

                    }, 
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = width[3],
                        PropertyName = "Symbol",
                        Header = LocalizationResources.Symbol
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = width[4],
                        PropertyName = "Value",
                        Header = LocalizationResources.lblValue
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        WidthPercent = width[6],
                        PropertyName = "Comment",
                        Header = LocalizationResources.Comment
                    }
                };
            }
        }

        /// <summary>
        /// Eight-column layout for CPU digital inputs. It covers filtering, latch, run/stop, event,
        /// priority and subroutine settings. The Events header binds "Deactivation". The fixed
        /// widths add up to 63 + 62 + 80 + 75 + 75 + 105 + 58 = 518, and SubroutineNumber takes
        /// WidthPercent.
        /// </summary>
        internal static List<CellFormatOptions> CpuDigitalInputsFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        // No Font is set in these entries, so they keep the CellFormatOptions
                        // default, as in the analog layouts.
                        Header = LocalizationResources.Used,
                        Width = UsedSize,
                        Alignment = TextAlignment.MiddleCenter,
                        PropertyName = "IsUsed"
                    },
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.Address,
                        Width = 62,
                        Alignment = TextAlignment.MiddleLeft,
                        PropertyName = "Address"
                    },
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.FilteringUsage,
                        Width = 80,
                        Alignment = TextAlignment.MiddleLeft,
                        PropertyName = "Filtering"
                    },
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.headerLatch,
                        Width = 75,
                        Alignment = TextAlignment.MiddleCenter,
                        PropertyName = "Latched"
                    },
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.RunStop,
                        Width = 75,
                        Alignment = TextAlignment.MiddleCenter,
                        PropertyName = "RunStop"
                    },
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.Events,
                        Width = 105,
                        Alignment = TextAlignment.MiddleLeft,
                        PropertyName = "Deactivation"
                    },
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.Priority,
                        Width = 58,
                        Alignment = TextAlignment.MiddleCenter,
                        PropertyName = "Priority"
                    },
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.Subroutine,
                        WidthPercent = 1,
                        Alignment = TextAlignment.MiddleLeft,
                        PropertyName = "SubroutineNumber"
                    }
                };
            }
        }

        /// <summary>
        /// Cartridge and module digital inputs show only Used and Address, 63 + 72 = 135 wide, and
        /// no column is sized by WidthPercent.
        /// </summary>
        internal static List<CellFormatOptions> NoCpuDigitalInputsFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.Used,
                        Width = UsedSize,
                        Alignment = TextAlignment.MiddleCenter,
                        PropertyName = "IsUsed"
                    },
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.Address,
                        Width = 72,
                        Alignment = TextAlignment.MiddleLeft,
                        PropertyName = "Address"
                    }
                };
            }
        }

        /// <summary>
        /// CPU digital-output layout returned when MaintainOnFallback is false. Headers here come
        /// from the header-prefixed resources, not Used and Address. The fixed widths add up to 63
        /// + 62 + 80 + 184 = 389, and UsedBy takes WidthPercent.
        /// </summary>
        internal static List<CellFormatOptions> CpuDigitalOutputsWithFallbackFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        // The FallbackValue header below is fixed to the FallbackValue resource,
                        // not taken from DisplayMaintainValuesColumn.
                        Header = LocalizationResources.headerUsed,
                        Width = UsedSize,
                        Alignment = TextAlignment.MiddleCenter,
                        PropertyName = "IsUsed"
                    },
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.headerAddress,
                        Width = AddressSize,
                        Alignment = TextAlignment.MiddleLeft,
                        PropertyName = "Address"
                    },
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.headerStatus,
                        Width = 80,
                        Alignment = TextAlignment.MiddleCenter,
                        PropertyName = "Status"
                    },
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.FallbackValue,
                        Width = 184,
                        Alignment = TextAlignment.MiddleCenter,
                        PropertyName = "FallbackValue"
                    },
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.headerUsedBy,
                        WidthPercent = 1,
                        Alignment = TextAlignment.MiddleLeft,
                        PropertyName = "UsedBy"
                    }
                };
            }
        }

        /// <summary>
        /// CPU digital-output layout returned when MaintainOnFallback is true. It is the fallback
        /// variant without the 184-wide FallbackValue column, leaving 63 + 62 + 80 = 205 of fixed
        /// width.
        /// </summary>
        internal static List<CellFormatOptions> CpuDigitalOutputsWithoutFallbackFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.headerUsed,
                        Width = UsedSize,
                        Alignment = TextAlignment.MiddleCenter,
                        PropertyName = "IsUsed"
                    },
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.headerAddress,
                        Width = AddressSize,
                        Alignment = TextAlignment.MiddleLeft,
                        PropertyName = "Address"
                    },
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.headerStatus,
                        Width = 80,
                        Alignment = TextAlignment.MiddleCenter,
                        PropertyName = "Status"
                    },
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.headerUsedBy,
                        WidthPercent = 1,
                        Alignment = TextAlignment.MiddleLeft,
                        PropertyName = "UsedBy"
                    }
                };
            }
        }

        /// <summary>
        /// Cartridge and module digital outputs when MaintainOnFallback is false. It has three
        /// fixed columns, 63 + 72 + 184 = 319, and no WidthPercent column.
        /// </summary>
        internal static List<CellFormatOptions> NoCpuDigitalOutputsWithFallbackFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.headerUsed,
                        Width = UsedSize,
                        Alignment = TextAlignment.MiddleCenter,
                        PropertyName = "IsUsed"
                    },
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.headerAddress,
                        Width = 72,
                        Alignment = TextAlignment.MiddleLeft,
                        PropertyName = "Address"
                    },
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.FallbackValue,
                        Width = 184,
                        Alignment = TextAlignment.MiddleCenter,
                        PropertyName = "FallbackValue"
                    }
                };
            }
        }

        /// <summary>
        /// Cartridge and module digital outputs when MaintainOnFallback is true, with only Used and
        /// Address at 63 + 62 = 125. The Address width here comes from AddressSize, while the
        /// fallback variant writes 72.
        /// </summary>
        internal static List<CellFormatOptions> NoCpuDigitalOutputsWithoutFallbackFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.headerUsed,
                        Width = UsedSize,
                        Alignment = TextAlignment.MiddleCenter,
                        PropertyName = "IsUsed"
                    },
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.headerAddress,
                        Width = AddressSize,
                        Alignment = TextAlignment.MiddleLeft,
                        PropertyName = "Address"
                    }
                };
            }
        }

        /// <summary>
        /// Six-column fast-counter layout with no WidthPercent column, so its total width is fixed
        /// at 63 + 62 + 62 + 111 + 80 + 100 = 478. Address and Input share AddressSize.
        /// </summary>
        internal static List<CellFormatOptions> FastCounterFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        // Used binds "Used" here, not the "IsUsed" that the hardware layouts bind,
                        // and the headers mix header-prefixed and plain resources.
                        Header = LocalizationResources.headerUsed,
                        Width = UsedSize,
                        Alignment = TextAlignment.MiddleCenter,
                        PropertyName = "Used"
                    },
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.Address,
                        Width = AddressSize,
                        Alignment = TextAlignment.MiddleLeft,
                        PropertyName = "Address"
                    },
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.headerInputs,
                        Width = AddressSize,
                        Alignment = TextAlignment.MiddleLeft,
                        PropertyName = "Input"
                    },
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.headerConfigured,
                        Width = 111,
                        Alignment = TextAlignment.MiddleLeft,
                        PropertyName = "Configured"
                    },
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.headerPreset,
                        Width = 80,
                        Alignment = TextAlignment.MiddleLeft,
                        PropertyName = "Preset"
                    },
                    new CellFormatOptions
                    {
                        Header = LocalizationResources.headerUseDoubleWord,
                        Width = 100,
                        Alignment = TextAlignment.MiddleCenter,
                        PropertyName = "UseDoubleWord"
                    }
                };
            }
        }

        /// <summary>
        /// Counter layout: the base object columns plus an 88-wide Preset before Comment. Address
        /// narrows to 60 here. The fixed widths add up to 63 + 60 + 155 + 88 = 366.
        /// </summary>
        internal static List<CellFormatOptions> CounterFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleCenter,
                        Font = ReportFont.TableContent,
                        Width = UsedSize,
                        PropertyName = "Used",
                        Header = LocalizationResources.Used
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 60,
                        PropertyName = "Address",
                        Header = LocalizationResources.Address

                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 155,
                        PropertyName = "Symbol",
                        Header = LocalizationResources.Symbol
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 88,
                        PropertyName = "Preset",
                        Header = LocalizationResources.lblPreset
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        WidthPercent = 1,
                        PropertyName = "Comment",
                        Header = LocalizationResources.Comment
                    }
                };
            }
        }

        /// <summary>
        /// Two key columns whose widths split KeyColumnFixedWidth, 125 × 0.3 = 37.5 for Bit and 125
        /// × 0.7 = 87.5 for Output, adding up to exactly 125. Step columns are added afterwards
        /// with DrumStepFormat.
        /// </summary>
        internal static List<CellFormatOptions> DrumFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        // The Bit column uses the table-header font and an empty header, unlike
                        // every other column in this class, which uses TableContent.
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableHeader,
                        Width = KeyColumnFixedWidth * 0.3f,
                        PropertyName = "Bit",
                        Header = string.Empty
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = KeyColumnFixedWidth * 0.7f,
                        PropertyName = "Output",
                        Header = LocalizationResources.headerOutputBit
                    }
                };
            }
        }

        /// <summary>
        /// Extension method that adds one 55-wide step column per step to a list, usually the one
        /// DrumFormat returns. For example, size 3 adds PropertyNames Step0, Step1 and Step2, with
        /// the lblStep resource followed by 0, 1 and 2 as headers, which adds 165 to the width.
        /// </summary>
        internal static void DrumStepFormat(this List<CellFormatOptions> format, ushort size)
        {

            // Steps are numbered from zero. The ushort parameter cannot be negative, so size 0
            // adds nothing and the list is returned unchanged. The format list must not be null,
            // or the first Add throws.
            for (int i = 0; i < size; i++)
            {
                // The PropertyName follows the pattern Step plus index with no separator, so row
                // objects must expose properties named the same way for the column to match.
                string prop = string.Format("Step{0}", i);
                // The header puts a space between the localized step label and the index.
                // String.Format uses the current culture, which does not change how these integers
                // are printed.
                string head = string.Format("{0} {1}", LocalizationResources.lblStep, i);
                format.Add(new CellFormatOptions
                {
                    Alignment = TextAlignment.MiddleLeft,
                    Font = ReportFont.TableContent,
                    Width = 55f,
                    PropertyName = prop,
                    Header = head
                });
            }
        }

        /// <summary>
        /// Grafcet steps use the base object columns. Each read returns a new list because
        /// BasePlcObjectFormat builds one.
        /// </summary>
        internal static List<CellFormatOptions> GrafcetFormat
        {
            get
            {
                return BasePlcObjectFormat;
            }
        }

        /// <summary>
        /// Messages also use the base object columns, as a separate list on each read.
        /// </summary>
        internal static List<CellFormatOptions> MsgFormat
        {
            get
            {
                return BasePlcObjectFormat;
            }
        }

        /// <summary>
        /// Register layout: the base columns plus a 55-wide Type column. Address is 60 here. The
        /// fixed widths add up to 63 + 60 + 155 + 55 = 333.
        /// </summary>
        internal static List<CellFormatOptions> RegisterFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleCenter,
                        Font =  ReportFont.TableContent,
                        Width = UsedSize,
                        PropertyName = "Used",
                        Header = LocalizationResources.Used
                    }, 
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 60,
                        PropertyName = "Address",
                        Header = LocalizationResources.Address

                    }, 
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 155,
                        PropertyName = "Symbol",
                        Header = LocalizationResources.Symbol
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 55,
                        PropertyName = "Type",
                        Header = LocalizationResources.Type
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        WidthPercent = 1,
                        PropertyName = "Comment",
                        Header = LocalizationResources.Comment
                    }
                };
            }
        }

        /// <summary>
        /// Shift-bit registers reuse the base four-column layout.
        /// </summary>
        internal static List<CellFormatOptions> ShiftBitRegisterFormat
        {
            get
            {
                return BasePlcObjectFormat;
            }
        }

        /// <summary>
        /// Step counters reuse the base four-column layout.
        /// </summary>
        internal static List<CellFormatOptions> StepCounterFormat
        {
            get
            {
                return BasePlcObjectFormat;
            }
        }

        /// <summary>
        /// Nine-column timer layout with type, retentive flag, dynamic-preset flag, time base and
        /// preset. The two boolean columns are centred. The fixed widths add up to 63 + 60 + 120 +
        /// 45 + 70 + 70 + 85 + 88 = 601, and Comment takes WidthPercent.
        /// </summary>
        internal static List<CellFormatOptions> TimerFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        // Symbol narrows to 120 here, compared with 155 in the base layout, which
                        // leaves room for the extra columns.
                        Alignment = TextAlignment.MiddleCenter,
                        Font = ReportFont.TableContent,
                        Width = UsedSize,
                        PropertyName = "Used",
                        Header = LocalizationResources.Used
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 60,
                        PropertyName = "Address",
                        Header = LocalizationResources.Address

                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 120,
                        PropertyName = "Symbol",
                        Header = LocalizationResources.Symbol
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 45,
                        PropertyName = "Type",
                        Header = LocalizationResources.Type
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleCenter,
                        Font = ReportFont.TableContent,
                        Width = 70,
                        PropertyName = "IsRetentive",
                        Header = LocalizationResources.headerIsRetentive
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleCenter,
                        Font = ReportFont.TableContent,
                        Width = 70,
                        PropertyName = "IsDynamicPreset",
                        Header = LocalizationResources.headerIsDynamicPreset
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 85,
                        PropertyName = "Base",
                        Header = LocalizationResources.lblTimeBase
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 88,
                        PropertyName = "Preset",
                        Header = LocalizationResources.lblPreset
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        WidthPercent = 1,
                        PropertyName = "Comment",
                        Header = LocalizationResources.Comment
                    }
                };
            }
        }

        /// <summary>
        /// Holding registers reuse the base four-column layout.
        /// </summary>
        internal static List<CellFormatOptions> HoldingRegisterFormat
        {
            get
            {
                return BasePlcObjectFormat;
            }
        }

        /// <summary>
        /// Input-assembly layout with a centred, 110-wide FallbackValue column. The fixed widths
        /// add up to 63 + 62 + 155 + 110 = 390. GetSoftwareFormatOptions always returns this
        /// variant for InputAssembly.
        /// </summary>
        internal static List<CellFormatOptions> InputAssemblyWithFallbackFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        // Used binds "IsUsed" here. The fallback column further down binds
                        // "FallbackValue" whichever text DisplayMaintainValuesColumn supplies as
                        // its header, so only the caption changes between maintain and fallback.
                        Alignment = TextAlignment.MiddleCenter,
                        Font = ReportFont.TableContent,
                        Width = UsedSize,
                        PropertyName = "IsUsed",
                        Header = LocalizationResources.Used
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 62,
                        PropertyName = "Address",
                        Header = LocalizationResources.Address

                    }, 
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 155,
                        PropertyName = "Symbol",
                        Header = LocalizationResources.Symbol
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleCenter,
                        Font = ReportFont.TableContent,
                        Width = 110,
                        PropertyName = "FallbackValue",
                        Header = DisplayMaintainValuesColumn
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        WidthPercent = 1,
                        PropertyName = "Comment",
                        Header = LocalizationResources.Comment
                    }
                };
            }
        }

        /// <summary>
        /// The variant without the fallback column is just the base object layout.
        /// </summary>
        internal static List<CellFormatOptions> InputAssemblyWithoutFallbackFormat
        {
            get
            {
                return BasePlcObjectFormat;
            }
        }

        /// <summary>
        /// Same columns, widths and header rule as InputAssemblyWithFallbackFormat.
        /// GetSoftwareFormatOptions always returns this variant for InputRegister.
        /// </summary>
        internal static List<CellFormatOptions> InputRegisterWithFallbackFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        // The header of the FallbackValue column below is read from the current
                        // project while this list is built, so building it with no open project
                        // throws.
                        Alignment = TextAlignment.MiddleCenter,
                        Font = ReportFont.TableContent,
                        Width = UsedSize,
                        PropertyName = "IsUsed",
                        Header = LocalizationResources.Used
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 62,
                        PropertyName = "Address",
                        Header = LocalizationResources.Address

                    }, 
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 155,
                        PropertyName = "Symbol",
                        Header = LocalizationResources.Symbol
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleCenter,
                        Font = ReportFont.TableContent,
                        Width = 110,
                        PropertyName = "FallbackValue",
                        Header = DisplayMaintainValuesColumn
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        WidthPercent = 1,
                        PropertyName = "Comment",
                        Header = LocalizationResources.Comment
                    }
                };
            }
        }

        /// <summary>
        /// The variant without the fallback column is the base object layout.
        /// </summary>
        internal static List<CellFormatOptions> InputRegisterWithoutFallbackFormat
        {
            get
            {
                return BasePlcObjectFormat;
            }
        }

        /// <summary>
        /// Output assemblies use the base layout and never get a fallback column.
        /// </summary>
        internal static List<CellFormatOptions> OutputAssemblyFormat
        {
            get
            {
                return BasePlcObjectFormat;
            }
        }

        /// <summary>
        /// Tail columns for halt blocks, added after PTOFormat, which gives 5 + 3 = 8 columns. The
        /// fixed part of the tail is 63 + 200 = 263.
        /// </summary>
        internal static List<CellFormatOptions> HaltPtoFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        // Literal headers, the same as the other motion-block tails.
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 63,
                        Header = "Dec",
                        PropertyName = "Deceleration"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 200,
                        Header = "BufferMode",
                        PropertyName = "BufferMode"
                    },
                    new CellFormatOptions
                    { 
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        WidthPercent = 1, 
                        Header = "JerkRatio",
                        PropertyName = "JerkRatio"
                    }
                };
            }
        }

        /// <summary>
        /// Joins the two homing halves into nine columns, three from HomePtoFormat1 followed by six
        /// from HomePtoFormat2. After the PTOFormat prefix is added, McHomePto gets 14 columns.
        /// </summary>
        internal static List<CellFormatOptions> HomePtoFormat
        {
            get
            {
                // Copying the first half and then adding the second gives a new list. Neither half
                // getter's result is changed, and both were new anyway.
                List<CellFormatOptions> blockFormat = new List<CellFormatOptions>(HomePtoFormat1);
                blockFormat.AddRange(HomePtoFormat2);
                return blockFormat;
            }
        }
        /// <summary>
        /// First homing half: position, mode and direction. Direction takes WidthPercent and the
        /// other two are 63 + 200 = 263 wide.
        /// </summary>
        internal static List<CellFormatOptions> HomePtoFormat1
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 63,
                        Header = "Pos",
                        PropertyName = "Position"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 200,
                        Header = "Mode",
                        PropertyName = "Mode"
                    },
                    new CellFormatOptions
                    { 
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        WidthPercent = 1,
                        Header = "Direction",
                        PropertyName = "Direction"
                    }
                };
            }
        }

        /// <summary>
        /// Second homing half: velocities, acceleration, deceleration, jerk ratio and offset, five
        /// columns of 100 each followed by Offset with WidthPercent.
        /// </summary>
        internal static List<CellFormatOptions> HomePtoFormat2
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 100,
                        Header = "HighVel",
                        PropertyName = "HighVelocity"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 100,
                        Header = "LowVel",
                        PropertyName = "LowVelocity"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 100,
                        Header = "Acc",
                        PropertyName = "Acceleration"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 100,
                        Header = "Dec",
                        PropertyName = "Deceleration"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 100,
                        Header = "JerkRatio",
                        PropertyName = "JerkRatio"
                    },
                    new CellFormatOptions
                    { 
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        WidthPercent = 1, 
                        Header = "Offset",
                        PropertyName = "Offset"
                    }
                };
            }
        }

        /// <summary>
        /// Three 90-wide columns, 270 in all, with no WidthPercent. GetSoftwareFormatOptions
        /// returns it alone for McMotionTaskPto, without the PTOFormat prefix.
        /// </summary>
        internal static List<CellFormatOptions> MotionTaskPtoFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 90,
                        Header = "Table",
                        PropertyName = "Table"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 90,
                        Header = "StartStep",
                        PropertyName = "StartStep"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 90,
                        Header = "EndStep",
                        PropertyName = "EndStep"
                    }
                };
            }
        }

        /// <summary>
        /// Six-column layout for motion steps, with localized headers. The type and next-step
        /// columns bind "LocalizedType" and "LocalizedNext", not raw values. The fixed widths add
        /// up to 70 + 120 + 120 + 90 + 90 = 490, and Pto takes WidthPercent.
        /// </summary>
        internal static List<CellFormatOptions> MotionStepFormat
        {

            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        // The step number is the only centred column in this layout.
                        Alignment = TextAlignment.MiddleCenter,
                        Font = ReportFont.TableContent,
                        Width = 70,
                        Header = LocalizationResources.headerStepNumber,
                        PropertyName = "Step"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 120,
                        Header = LocalizationResources.headerPtoType,
                        PropertyName = "LocalizedType"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 120,
                        Header = LocalizationResources.headerNextStep,
                        PropertyName = "LocalizedNext"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 90,
                        Header = LocalizationResources.headerEvent,
                        PropertyName = "Event"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 90,
                        Header = LocalizationResources.headerDelay,
                        PropertyName = "Delay"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        WidthPercent = 1,
                        Header = LocalizationResources.headerSoftwareObject,
                        PropertyName = "Pto"
                    }
                };
            }
        }

        /// <summary>
        /// Tail for absolute moves, added after PTOFormat to give 11 columns. Four 45-wide
        /// kinematic columns and a 90-wide jerk ratio make 270 fixed, and BufferMode takes
        /// WidthPercent.
        /// </summary>
        internal static List<CellFormatOptions> MoveAbsolutePtoFormat
        {
            get
            { 
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 45,
                        Header = "Pos",
                        PropertyName = "Position"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 45,
                        Header = "Vel",
                        PropertyName = "Velocity"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 45,
                        Header = "Acc",
                        PropertyName = "Acceleration"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 45,
                        Header = "Dec",
                        PropertyName = "Deceleration"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 90,
                        Header = "JerkRatio",
                        PropertyName = "JerkRatio"
                    },
                    new CellFormatOptions
                    { 
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        WidthPercent = 1, 
                        Header = "BufferMode",
                        PropertyName = "BufferMode"
                    }
                };
            }
        }

        /// <summary>
        /// Tail for relative moves, the same shape as the absolute tail but starting with Distance,
        /// with each of the first four columns 75 wide. The fixed part is 75 × 4 + 90 = 390.
        /// </summary>
        internal static List<CellFormatOptions> MoveRelativePtoFormat
        {
            get
            { 
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 75,
                        Header = "Distance",
                        PropertyName = "Distance"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 75,
                        Header = "Vel",
                        PropertyName = "Velocity"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 75,
                        Header = "Acc",
                        PropertyName = "Acceleration"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 75,
                        Header = "Dec",
                        PropertyName = "Deceleration"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 90,
                        Header = "JerkRatio",
                        PropertyName = "JerkRatio"
                    },
                    new CellFormatOptions
                    { 
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        WidthPercent = 1,
                        Header = "BufferMode",
                        PropertyName = "BufferMode"
                    }
                };
            }
        }

        /// <summary>
        /// Tail for velocity moves. It has no position column and puts a 170-wide Direction before
        /// BufferMode. The fixed part is 45 × 3 + 90 + 170 = 395.
        /// </summary>
        internal static List<CellFormatOptions> MoveVelocityPtoFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 45,
                        Header = "Vel",
                        PropertyName = "Velocity"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 45,
                        Header = "Acc",
                        PropertyName = "Acceleration"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 45,
                        Header = "Dec",
                        PropertyName = "Deceleration"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 90,
                        Header = "JerkRatio",
                        PropertyName = "JerkRatio"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 170,
                        Header = "Direction",
                        PropertyName = "Direction"
                    },
                    new CellFormatOptions
                    { 
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        WidthPercent = 1,
                        Header = "BufferMode",
                        PropertyName = "BufferMode"
                    }
                };
            }
        }

        /// <summary>
        /// One-column tail for reading a parameter. ParameterNumber takes WidthPercent, so
        /// McReadParameterPto gets PTOFormat's five columns plus this one.
        /// </summary>
        internal static List<CellFormatOptions> ReadParameterPtoFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        WidthPercent = 1,
                        Header = "ParNumber",
                        PropertyName = "ParameterNumber"
                    }
                };
            }
        }

        /// <summary>
        /// One-column tail for setting a position, added after PTOFormat for McSetPositionPto.
        /// </summary>
        internal static List<CellFormatOptions> SetPositionPtoFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        WidthPercent = 1,
                        Header = "Pos",
                        PropertyName = "Position"
                    }
                };
            }
        }

        /// <summary>
        /// Stop tail: a 45-wide deceleration column and a WidthPercent jerk ratio. The same
        /// properties appear in HaltPtoFormat, with a 63-wide Dec there.
        /// </summary>
        internal static List<CellFormatOptions> StopPtoFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 45,
                        Header = "Dec",
                        PropertyName = "Deceleration"
                    },
                    new CellFormatOptions
                    { 
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        WidthPercent = 1,
                        Header = "JerkRatio",
                        PropertyName = "JerkRatio"
                    }
                };
            }
        }

        /// <summary>
        /// Touch-probe tail with a 75-wide first position and a WidthPercent last position.
        /// </summary>
        internal static List<CellFormatOptions> TouchProbePtoFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 75,
                        Header = "FirstPos",
                        PropertyName = "FirstPosition"
                    },
                    new CellFormatOptions
                    { 
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        WidthPercent = 1,
                        Header = "LastPos",
                        PropertyName = "LastPosition"
                    }
                };
            }
        }

        /// <summary>
        /// Write-parameter tail. The value comes first, 55 wide, and is followed by the same
        /// ParameterNumber column that ReadParameterPtoFormat uses.
        /// </summary>
        internal static List<CellFormatOptions> WriteParameterPtoFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 55,
                        Header = "Value",
                        PropertyName = "ParameterValue"
                    },
                    new CellFormatOptions
                    { 
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        WidthPercent = 1,
                        Header = "ParNumber",
                        PropertyName = "ParameterNumber"
                    }
                };
            }
        }

        /// <summary>
        /// Ten-column layout for real-time clock blocks, with one column per date and time field.
        /// Used is 50 wide instead of UsedSize. The fixed widths add up to 50 + 60 + 120 + 35 + 45
        /// + 40 + 45 + 55 + 60 = 510, and Comment takes WidthPercent.
        /// </summary>
        internal static List<CellFormatOptions> RtcFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        // Month is the only centred field after Used. The other date and time
                        // columns are left-aligned.
                        Alignment = TextAlignment.MiddleCenter,
                        Font = ReportFont.TableContent,
                        Width = 50,
                        PropertyName = "Used",
                        Header = LocalizationResources.Used
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 60,
                        PropertyName = "Address",
                        Header = LocalizationResources.Address

                    }, 
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 120,
                        PropertyName = "Symbol",
                        Header = LocalizationResources.Symbol
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 35,
                        PropertyName = "Day",
                        Header = LocalizationResources.Day
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleCenter,
                        Font = ReportFont.TableContent,
                        Width = 45,
                        PropertyName = "Month",
                        Header = LocalizationResources.Month
                    },
                      new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 40,
                        PropertyName = "Year",
                        Header = LocalizationResources.Year
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 45,
                        PropertyName = "Hours",
                        Header = LocalizationResources.Hours
                    },
                      new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 55,
                        PropertyName = "Minutes",
                        Header =LocalizationResources.Minutes
                    },
                      new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 60,
                        PropertyName = "Seconds",
                        Header =LocalizationResources.Seconds
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        WidthPercent = 1,
                        PropertyName = "Comment",
                        Header = LocalizationResources.Comment
                    }
                };
            }
        }

        /// <summary>
        /// Layout for digital inputs read through the IO scanner. A Channel column sits between
        /// Address and Symbol. The fixed widths add up to 63 + 100 + 120 + 100 = 383.
        /// </summary>
        internal static List<CellFormatOptions> DigitalInputIoScannerFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleCenter,
                        Font = ReportFont.TableContent,
                        Width = UsedSize,
                        PropertyName = "IsUsed",
                        Header = LocalizationResources.Used
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 100,
                        PropertyName = "Address",
                        Header = LocalizationResources.Address

                    }, 
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 120,
                        PropertyName = "Channel",
                        Header = LocalizationResources.Channel
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 100,
                        PropertyName = "Symbol",
                        Header = LocalizationResources.Symbol
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        WidthPercent = 1,
                        PropertyName = "Comment",
                        Header = LocalizationResources.Comment
                    }
                };
            }
        }

        /// <summary>
        /// Output counterpart of the digital IO scanner layout. It adds a FallbackValue column
        /// before Symbol, with its header from DisplayMaintainValuesColumn, so the fixed width
        /// becomes 483. GetSoftwareFormatOptions returns it with no separate maintain variant.
        /// </summary>
        internal static List<CellFormatOptions> DigitalOutputIoScannerFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleCenter,
                        Font = ReportFont.TableContent,
                        Width = UsedSize,
                        PropertyName = "IsUsed",
                        Header = LocalizationResources.Used
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 100,
                        PropertyName = "Address",
                        Header = LocalizationResources.Address

                    }, 
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 120,
                        PropertyName = "Channel",
                        Header = LocalizationResources.Channel
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 100,
                        PropertyName = "FallbackValue",
                        Header = DisplayMaintainValuesColumn
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 100,
                        PropertyName = "Symbol",
                        Header = LocalizationResources.Symbol
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        WidthPercent = 1,
                        PropertyName = "Comment",
                        Header = LocalizationResources.Comment
                    }
                };
            }
        }

        /// <summary>
        /// Same columns and widths as DigitalInputIoScannerFormat, applied to register inputs.
        /// </summary>
        internal static List<CellFormatOptions> RegisterInputIoScannerFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleCenter,
                        Font = ReportFont.TableContent,
                        Width = UsedSize,
                        PropertyName = "IsUsed",
                        Header = LocalizationResources.Used
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 100,
                        PropertyName = "Address",
                        Header = LocalizationResources.Address

                    }, 
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 120,
                        PropertyName = "Channel",
                        Header = LocalizationResources.Channel
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 100,
                        PropertyName = "Symbol",
                        Header = LocalizationResources.Symbol
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        WidthPercent = 1,
                        PropertyName = "Comment",
                        Header = LocalizationResources.Comment
                    }
                };
            }
        }

        /// <summary>
        /// Same columns and widths as DigitalOutputIoScannerFormat, including the project-dependent
        /// fallback header, applied to register outputs.
        /// </summary>
        internal static List<CellFormatOptions> RegisterOutputIoScannerFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleCenter,
                        Font = ReportFont.TableContent,
                        Width = UsedSize,
                        PropertyName = "IsUsed",
                        Header = LocalizationResources.Used
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 100,
                        PropertyName = "Address",
                        Header = LocalizationResources.Address

                    }, 
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 120,
                        PropertyName = "Channel",
                        Header = LocalizationResources.Channel
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 100,
                        PropertyName = "FallbackValue",
                        Header = DisplayMaintainValuesColumn
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 100,
                        PropertyName = "Symbol",
                        Header = LocalizationResources.Symbol
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        WidthPercent = 1,
                        PropertyName = "Comment",
                        Header = LocalizationResources.Comment
                    }
                };
            }
        }

        /// <summary>
        /// Layout for drive velocity blocks: the PTO-style Used, Address, Symbol and Axis columns
        /// followed by a velocity column. The fixed widths add up to 63 + 150 + 150 + 80 + 60 =
        /// 503, and Comment takes WidthPercent.
        /// </summary>
        internal static List<CellFormatOptions> DriveVelocityFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        // Address and Symbol are both 150 here, against 180 and 185 in PTOFormat,
                        // and Axis is 80 instead of 100.
                        Alignment = TextAlignment.MiddleCenter,
                        Font = ReportFont.TableContent,
                        Width = UsedSize,
                        PropertyName = "Used",
                        Header = LocalizationResources.Used
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 150,
                        PropertyName = "Address",
                        Header = LocalizationResources.Address

                    }, 
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 150,
                        PropertyName = "Symbol",
                        Header = LocalizationResources.Symbol
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 80,
                        PropertyName = "Axis",
                        Header = "Axis"
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 60,
                        PropertyName = "Vel",
                        Header = LocalizationResources.Vel
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        WidthPercent = 1,
                        PropertyName = "Comment",
                        Header = LocalizationResources.Comment
                    }
                };
            }
        }

        /// <summary>
        /// Device list for the IO scanner. The Name column, second in order, takes WidthPercent,
        /// while the six others are fixed at 40 + 70 + 170 + 70 + 100 + 70 = 520.
        /// </summary>
        internal static List<CellFormatOptions> IoScannerDeviceListFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 40,
                        PropertyName = "DeviceId",
                        Header = LocalizationResources.headerFBComId
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        WidthPercent = 1,
                        PropertyName = "Name",
                        Header = LocalizationResources.headerName
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 70,
                        PropertyName = "Address",
                        Header = LocalizationResources.headerAddress

                    },  new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 170,
                        PropertyName = "DeviceTypeName",
                        Header = LocalizationResources.headerType
                    },new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 70,
                        PropertyName = "SlaveAddress",
                        Header = LocalizationResources.headerSlaveAddress
                    },new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 100,
                        PropertyName = "ResponseTime",
                        Header = LocalizationResources.labelResponseTime
                    },new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 70,
                        PropertyName = "ResetVariable",
                        Header = LocalizationResources.headerResetVariable
                    }
                };
            }
        }

        /// <summary>
        /// Channel table for IO scanner devices. AccessType, third in order, takes WidthPercent,
        /// and every other column, Comment included, has a fixed width, adding up to 30 + 60 + 70 +
        /// 55 + 45 + 80 + 55 + 45 + 100 = 540.
        /// </summary>
        internal static List<CellFormatOptions> IoScannerChannelFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        // Read and write offset/length pairs use matching widths, 55 for offsets
                        // and 45 for lengths, so the two sides line up.
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 30,
                        PropertyName = "ChannelId",
                        Header = LocalizationResources.headerChannelId
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 60,
                        PropertyName = "Name",
                        Header = LocalizationResources.headerName
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        WidthPercent = 1,
                        PropertyName = "AccessType",
                        Header = LocalizationResources.headerAccessType

                    },  new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 70,
                        PropertyName = "TriggerInfo",
                        Header = LocalizationResources.lblTrigger
                    },new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 55,
                        PropertyName = "ReadOffset",
                        Header = LocalizationResources.headerOffsetRead
                    },new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 45,
                        PropertyName = "ReadLength",
                        Header = LocalizationResources.headerLengthRead
                    },new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 80,
                        PropertyName = "ErrorHandling",
                        Header = LocalizationResources.headerErrorHandling
                    },new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 55,
                        PropertyName = "WriteOffset",
                        Header = LocalizationResources.headerOffsetWrite
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 45,
                        PropertyName = "WriteLength",
                        Header = LocalizationResources.headerLengthWrite
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 100,
                        PropertyName = "Comment",
                        Header = LocalizationResources.Comment
                    }
                };
            }
        }

        /// <summary>
        /// Initialization-request table. AccessType takes WidthPercent and a 200-wide Comment
        /// closes the row. The fixed widths add up to 30 + 55 + 45 + 90 + 200 = 420.
        /// </summary>
        internal static List<CellFormatOptions> IoScannerInitRequestFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 30,
                        PropertyName = "RequestId",
                        Header = LocalizationResources.headerRequestId
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        WidthPercent = 1,
                        PropertyName = "AccessType",
                        Header = LocalizationResources.headerAccessType

                    },  new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 55,
                        PropertyName = "Offset",
                        Header = LocalizationResources.headerOffset
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 45,
                        PropertyName = "Length",
                        Header = LocalizationResources.headerLength
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 90,
                        PropertyName = "InitializationValue",
                        Header = LocalizationResources.headerInitializationValue
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 200,
                        PropertyName = "Comment",
                        Header = LocalizationResources.Comment
                    }
                };
            }
        }

        /// <summary>
        /// Three columns for data-logging blocks. MaxFileSize, in the middle, is sized by
        /// WidthPercent, and the other two are fixed at 30 and 55. DataLoggingType has a literal
        /// header.
        /// </summary>
        internal static List<CellFormatOptions> DataLoggingFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 30,
                        PropertyName = "AddDateTime",
                        Header = LocalizationResources.lblAddDate
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        WidthPercent = 30,
                        PropertyName = "MaxFileSize",
                        Header = LocalizationResources.lblMaxFileSize

                    }, 
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 55,
                        PropertyName = "DataLoggingType",
                        Header = "DataLoggingType"
                    }
                };
            }
        }

        /// <summary>
        /// Record table for data logging. The column bound to "Address" uses the Object header, not
        /// Address. The fixed widths add up to 63 + 155 + 155 = 373, and Comment takes
        /// WidthPercent.
        /// </summary>
        internal static List<CellFormatOptions> DataLoggingRecordFormat
        {
            get
            {
                return new List<CellFormatOptions>
                {
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 63,
                        PropertyName = "Index",
                        Header = LocalizationResources.Index
                    },
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 155,
                        PropertyName = "Address",
                        Header = LocalizationResources.Object

                    }, 
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        Width = 155,
                        PropertyName = "Symbol",
                        Header = LocalizationResources.Symbol
                    }, 
                    new CellFormatOptions
                    {
                        Alignment = TextAlignment.MiddleLeft,
                        Font = ReportFont.TableContent,
                        WidthPercent = 1,
                        PropertyName = "Comment",
                        Header = LocalizationResources.Comment
                    }
                };
            }
        }

        /// <summary>
        /// Maps a program tree item type to its column layout. Every return gives a list built
        /// during this call, either straight from a property or through Concat(...).ToList(). A
        /// type with no case throws NotImplementedException, so a new tree item type needs a case
        /// here before its table can be printed.
        /// </summary>
        public static List<CellFormatOptions> GetSoftwareFormatOptions(ProgramTreeItemType programTreeItemType)
        {
            switch (programTreeItemType)
            {
                // Constant words are the only type that gets the Equ-used and Value columns.
                case ProgramTreeItemType.ConstantWord: return ConstantWordFormat;
                // Memory, system, status and IO scanner status items all share the base
                // four-column layout.
                case ProgramTreeItemType.MemoryWord: return BasePlcObjectFormat;
                case ProgramTreeItemType.MemoryBit: return BasePlcObjectFormat;
                case ProgramTreeItemType.SystemBit: return BasePlcObjectFormat;
                case ProgramTreeItemType.SystemWord: return BasePlcObjectFormat;
                case ProgramTreeItemType.InputStatus: return BasePlcObjectFormat;
                case ProgramTreeItemType.OutputStatus: return BasePlcObjectFormat;
                case ProgramTreeItemType.IoScannerStatus: return BasePlcObjectFormat;
                // Fast counters get a layout with no Symbol or Comment column.
                case ProgramTreeItemType.FastCounter: return FastCounterFormat;
                // Input assemblies and input registers always get the fallback variant, whose
                // header follows DisplayMaintainValuesColumn. Both depend on a current project
                // being open.
                case ProgramTreeItemType.InputAssembly: return InputAssemblyWithFallbackFormat;
                case ProgramTreeItemType.OutputAssembly: return OutputAssemblyFormat;
                // Holding registers, like output assemblies, get the base layout.
                case ProgramTreeItemType.InputRegister: return InputRegisterWithFallbackFormat;
                case ProgramTreeItemType.HoldingRegister: return HoldingRegisterFormat;
                // The four IO scanner variable kinds each map to their own layout. The two output
                // kinds carry the project-dependent fallback header.
                case ProgramTreeItemType.DigitalInputIoScanner: return DigitalInputIoScannerFormat;
                case ProgramTreeItemType.DigitalOutputIoScanner: return DigitalOutputIoScannerFormat;
                case ProgramTreeItemType.RegisterInputIoScanner: return RegisterInputIoScannerFormat;
                case ProgramTreeItemType.RegisterOutputIoScanner: return RegisterOutputIoScannerFormat;
                // Timers, counters and registers each get the base columns extended with their own
                // settings.
                case ProgramTreeItemType.Timer: return TimerFormat;
                case ProgramTreeItemType.Counter: return CounterFormat;
                case ProgramTreeItemType.Msg: return MsgFormat;
                case ProgramTreeItemType.Register: return RegisterFormat;
                // Returns only the two key columns. DrumStepFormat can then add step columns to
                // the returned list, because the list belongs to the caller.
                case ProgramTreeItemType.Drum: return DrumFormat;
                case ProgramTreeItemType.ShiftBitRegister: return ShiftBitRegisterFormat;
                case ProgramTreeItemType.StepCounter: return StepCounterFormat;
                case ProgramTreeItemType.ScheduleBlock: return BasePlcObjectFormat;
                case ProgramTreeItemType.PID: return BasePlcObjectFormat;
                case ProgramTreeItemType.GrafcetStep: return BasePlcObjectFormat;
                // Data logging and RTC blocks map to their dedicated layouts.
                case ProgramTreeItemType.DataLoggingBlock: return DataLoggingFormat;
                case ProgramTreeItemType.RtcFunctionBlock: return RtcFormat;
                // Motion task tables use the base layout, while the task block itself on the next
                // line uses the three-column table and step layout.
                case ProgramTreeItemType.MotionTaskTables: return BasePlcObjectFormat;
                case ProgramTreeItemType.McMotionTaskPto: return MotionTaskPtoFormat;   
                
                // Power blocks need no extra fields, so they get only PTOFormat's five columns.
                case ProgramTreeItemType.McPowerPto: return PTOFormat;
                // Concat keeps order, so the velocity tail comes after the shared prefix: 5 + 6 =
                // 11 columns with 528 + 395 = 923 of fixed width. ToList turns the lazy sequence
                // into a concrete list.
                case ProgramTreeItemType.McMoveVelocityPto: return PTOFormat.Concat(MoveVelocityPtoFormat).ToList();
                case ProgramTreeItemType.McMoveRelativePto: return PTOFormat.Concat(MoveRelativePtoFormat).ToList();
                case ProgramTreeItemType.McMoveAbsolutePto: return PTOFormat.Concat(MoveAbsolutePtoFormat).ToList();
                // HomePtoFormat already has nine columns, so homing blocks get 5 + 9 = 14, the
                // widest motion layout here.
                case ProgramTreeItemType.McHomePto: return PTOFormat.Concat(HomePtoFormat).ToList();
                case ProgramTreeItemType.McSetPositionPto: return PTOFormat.Concat(SetPositionPtoFormat).ToList();
                case ProgramTreeItemType.McStopPto: return PTOFormat.Concat(StopPtoFormat).ToList();
                case ProgramTreeItemType.McHaltPto: return PTOFormat.Concat(HaltPtoFormat).ToList();
                // Read-status, reset and abort-trigger blocks get only PTOFormat's five columns.
                case ProgramTreeItemType.McReadActualVelocityPto: return PTOFormat;
                case ProgramTreeItemType.McReadActualPositionPto: return PTOFormat;
                case ProgramTreeItemType.McReadStsPto: return PTOFormat;
                case ProgramTreeItemType.McReadMotionStatePto: return PTOFormat;
                case ProgramTreeItemType.McReadAxisErrorPto: return PTOFormat;
                case ProgramTreeItemType.McResetPto: return PTOFormat;
                case ProgramTreeItemType.McTouchProbePto: return PTOFormat.Concat(TouchProbePtoFormat).ToList();
                case ProgramTreeItemType.McAbortTriggerPto: return PTOFormat;
                // The parameter read and write blocks add one and two columns after the shared
                // prefix, giving 6 and 7 columns.
                case ProgramTreeItemType.McReadParameterPto: return PTOFormat.Concat(ReadParameterPtoFormat).ToList();
                case ProgramTreeItemType.McWriteParameterPto: return PTOFormat.Concat(WriteParameterPtoFormat).ToList();

                // A drive item uses the base layout. The drive blocks below reuse PTOFormat or
                // DriveVelocityFormat.
                case ProgramTreeItemType.Drive: return BasePlcObjectFormat;
                case ProgramTreeItemType.McPowerAtv: return PTOFormat;
                // Jog and move-velocity drive blocks share DriveVelocityFormat. The other drive
                // blocks reuse PTOFormat's five columns.
                case ProgramTreeItemType.McJogAtv: return DriveVelocityFormat;
                case ProgramTreeItemType.McMoveVelAtv: return DriveVelocityFormat;
                case ProgramTreeItemType.McReadStatusAtv: return PTOFormat;
                case ProgramTreeItemType.McReadMotionStateAtv: return PTOFormat;
                case ProgramTreeItemType.McStopAtv: return PTOFormat;
                case ProgramTreeItemType.McResetAtv: return PTOFormat;
                // Read and write variable blocks get identical columns, each as its own list.
                case ProgramTreeItemType.ReadVarBasic: return ComReadDetailFormat;
                case ProgramTreeItemType.WriteVarBasic: return ComWriteDetailFormat;
                // Write/read blocks get the ten-column joined layout. The message and SMS blocks
                // on the next two lines get their six-column layouts.
                case ProgramTreeItemType.WriteReadVarBasic: return WriteReadVarBasicFormat;
                case ProgramTreeItemType.SendRecvMsgBasic: return ComSendRecvMsgBasicFormat;
                case ProgramTreeItemType.SendRecvSMS: return ComSendRecvSmsBasicFormat;
                // Reached for any type without a case, including types that may be added to
                // ProgramTreeItemType later.
                default: throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Maps a device type and editor view to a hardware table layout. The maintain-on-fallback
        /// choice reads only the descriptor passed in, not DisplayMaintainValuesColumn's
        /// current-project lookup, and ignores the management level. Pairs without a case throw.
        /// </summary>
        internal static List<CellFormatOptions> GetHardwareFormatOptions(DeviceType deviceType, KEditor hardwareTreeItemType, ProjectDescriptor descriptor)
        {
            // The outer switch splits CPUs from cartridges and modules. Any other device type
            // reaches the outer default and throws InvalidOperationException.
            switch (deviceType)
            {
                // CPUs use the CPU-specific digital view values. Passing the plain DiscretInputs
                // or DiscretOutputs view for a CPU throws NotImplementedException.
                case DeviceType.Cpu:
                    switch (hardwareTreeItemType)
                    {
                        // CPU digital inputs always get the eight-column layout, whatever the
                        // fallback setting.
                        case KEditor.DiscretCpuInputs: return CpuDigitalInputsFormat;
                        // For example, MaintainOnFallback true gives the four-column layout
                        // without FallbackValue, and false gives the five-column layout with the
                        // 184-wide FallbackValue column.
                        case KEditor.DiscretCpuOutputs: return descriptor.SoftwareConfiguration.CpuBehavior.MaintainOnFallback ? CpuDigitalOutputsWithoutFallbackFormat : CpuDigitalOutputsWithFallbackFormat;
                        case KEditor.AnalogInputs: return AnalogInputsFormat;
                        case KEditor.AnalogOutputs: return descriptor.SoftwareConfiguration.CpuBehavior.MaintainOnFallback ? AnalogOutputWithoutFallbackFormat : AnalogOutputWithFallbackFormat;
                        // Any other view for a CPU, including the special analog input views that
                        // cartridges and modules accept, throws NotImplementedException.
                        default: throw new NotImplementedException();
                    }
                // Cartridges and modules share every case. Both fall through to the same inner
                // switch.
                case DeviceType.Cartridge:
                case DeviceType.Module:
                    switch (hardwareTreeItemType)
                    {
                        // These devices show only Used and Address for digital inputs.
                        case KEditor.DiscretInputs: return NoCpuDigitalInputsFormat;
                        // The same flag picks between NoCpuDigitalOutputsWithoutFallbackFormat
                        // (Used and Address) and NoCpuDigitalOutputsWithFallbackFormat (which adds
                        // FallbackValue).
                        case KEditor.DiscretOutputs: return descriptor.SoftwareConfiguration.CpuBehavior.MaintainOnFallback ? NoCpuDigitalOutputsWithoutFallbackFormat : NoCpuDigitalOutputsWithFallbackFormat;
                        // Four analog input views share one layout. For example, a module with
                        // TM3TI8TAnalogInputs and a cartridge with CartridgeAnalogInput both get
                        // AnalogInputsFormat.
                        case KEditor.AnalogInputs:
                        case KEditor.TM2ARI8HTAnalogInputs:
                        case KEditor.TM3TI8TAnalogInputs:
                        case KEditor.CartridgeAnalogInput: return AnalogInputsFormat;
                        // Analog outputs use the same flag-driven choice as on a CPU, so the two
                        // device groups print identical analog output tables.
                        case KEditor.AnalogOutputs: return descriptor.SoftwareConfiguration.CpuBehavior.MaintainOnFallback ? AnalogOutputWithoutFallbackFormat : AnalogOutputWithFallbackFormat;
                        default: throw new NotImplementedException();
                    }
                // Thrown for every device type other than Cpu, Cartridge and Module, before the
                // editor view is looked at.
                default: throw new InvalidOperationException();
            }
        }

    }

}

/*
 * Builds the program-logic chapter of a printed project report with DevExpress XtraReports. The
 * factory's Create makes a nested PouReport, whose constructor adds a main title and then one
 * group per task kind. CreatePous turns each POU into a title band with nested bands:
 * user-function properties, Grafcet pictures with their step and transition rungs, and rung
 * details. Each rung shows either a ladder picture split across pages or a numbered instruction
 * table, followed by footnotes for texts too wide for their cell and a sorted variable list. The
 * _usedHeight field carries a running estimate of page space used between these calls, and
 * footnote numbering and address de-duplication restart at every rung.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DevExpress.Utils;
using DevExpress.XtraPrinting;
using TextAlignment = DevExpress.XtraPrinting.TextAlignment;
using DevExpress.XtraReports.UI;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Builders;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Decorators;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Strategies;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.SystemSettings.Ladder;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models;
using JaldeMex.Automation.SoMachineBasic.Common.CommonControls.Ladder;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.ReportTool;
using CommonResources = JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using Size = System.Windows.Size;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    /// <summary>
    /// Implements the report factory contract for the POU chapter; it keeps no state of its own,
    /// and every call to Create builds a fresh report.
    /// </summary>
    internal class ReportPousFactory : IReportFactory
    {
        /// <summary>
        /// Copies paper size and orientation from pageSetup onto the new report; tocTitle is the
        /// table-of-contents entry that the report's constructor produced for its main title.
        /// </summary>
        public SombSubReport Create(
            IReportRepository reportRepository,
            PageSetup pageSetup,
            SubReport subReport,
            XRControl tocParent,
            float width,
            float height,
            int level,
            bool isFirstChild,
            out XRControl tocTitle)
        {
            // All layout is done in the constructor, so the bands already exist and were sized
            // with the width and height passed in by the time the object initializer sets
            // PaperKind and Landscape.
            var report = new PouReport(reportRepository, width, height, isFirstChild, tocParent, out tocTitle)
            {
                PaperKind = pageSetup.PaperKind,
                Landscape = pageSetup.IsLandscape,
            };
            // The report is returned as the source of a subreport wrapper so the caller can place
            // it inside a larger document.
            return new SombSubReport { ReportSource = report };
        }

        /// <summary>
        /// Report whose band tree is assembled entirely in its constructor. Nested detail report
        /// bands follow the hierarchy main title, task group, POU, rung. The int levels passed
        /// around are the DetailReportBand levels that order sibling bands, while the uint
        /// constants are the title levels handed to TitleBuilder.
        /// </summary>
        private class PouReport : SombReport
        {
            /// <summary>
            /// Title levels handed to TitleBuilder: 2 for the chapter title, 3 for a task group, 4
            /// for a POU, and 5 for rungs, Grafcet steps and Grafcet transitions alike.
            /// </summary>
            private const uint MainTitleLevel = 2U;
            private const uint GroupTitleLevel = 3U;
            private const uint PouTitleLevel = 4U;
            private const uint RungTitleLevel = 5U;
            private const uint GrafcetStepTitleLevel = 5U;
            private const uint GrafcetTransitionTitleLevel = 5U;
            private const int IlMinIndexSize = 4;

            private const float MainTitleTop = 5F;
            private const float RungTitleTop = 0F;
            private const float GrafcetStepTitleTop = 0F;
            private const float GrafcetTransitionTitleTop = 0F;
            /// <summary>
            /// Spacing added to the height estimate after each title built by the page-break
            /// overloads of CreateTitle, on top of the title band's own height.
            /// </summary>
            private const double SpaceBetweenSubReport = 15;

            /// <summary>
            /// Cleared by GrafcetDiagrams on its first run, so only the first Grafcet picture of a
            /// report created as first child reserves extra room for a heading.
            /// </summary>
            private bool _isFirstChild;
            /// <summary>
            /// Running estimate of vertical space already used on the current page. Titles add to
            /// it, and some title overloads and rung creation reset it to zero. GrafcetDiagrams and
            /// PrepareLadderElementsCollection read it to know how much of the current page is left
            /// for a picture.
            /// </summary>
            private double _usedHeight;
            /// <summary>
            /// Next footnote number within the current rung; CreateRungDetailReportBand sets it
            /// back to 1 at each rung, and CheckTextSize advances it whenever it adds a new
            /// footnote.
            /// </summary>
            private int _currentFootNoteId;
            /// <summary>
            /// Addresses already put in the current rung's variable list. All AddSymbolData
            /// overloads and the function block branch of Visit share it, so an address is listed
            /// once per rung; it is cleared when a new rung starts.
            /// </summary>
            private readonly HashSet<String> _addressAdded = new HashSet<string>();
            /// <summary>
            /// Picture strategy assigned in SetupPictureStrategy and then applied by
            /// GrafcetDiagrams to lay out the current Grafcet picture.
            /// </summary>
            private PictureRenderingStrategy _grafcetPictureStrategy;

            /// <summary>
            /// Builds the whole chapter: a zero-margin report, a main title that starts on a new
            /// page unless this is the first child, then up to six task groups in fixed order. Only
            /// the master task call passes the repository, which lets Grafcet function blocks be
            /// drawn as pictures there; the other groups handle their POUs through the user
            /// function or default branches of CreatePous.
            /// </summary>
            public PouReport(
                IReportRepository reportRepository,
                float width,
                float height,
                bool isFirstChild,
                XRControl tocParent,
                out XRControl tocTitle)
            {
                // With zero margins, bands are laid out directly against the width and height
                // passed in.
                Margins = new Margins(0, 0, 0, 0);
                Version = KReport.Version;

                _isFirstChild = isFirstChild;

                // The title's height plus the standard spacing goes into _usedHeight, so the first
                // group starts with that space already counted; tocTitle becomes the parent
                // table-of-contents entry for all groups.
                var title = CreateTitle(CommonResources.LocalizationResources.Pou, MainTitleTop, width, MainTitleLevel, tocParent, out tocTitle, conditionToAddPageBreakBefore: () => !isFirstChild, usedHeight: ref _usedHeight);
                Bands.AddRange(new Band[] { title });

                // Starts at -1 and is pre-incremented for each group, giving levels 0 to 5 in the
                // order below; an empty group still consumes its level, so the groups keep their
                // fixed order.
                var currentLevel = -1;

                // MAST
                CreatePous(CommonResources.LocalizationResources.MasterTask, reportRepository.GetMasterPOUsData(), width, height, ++currentLevel, tocTitle, reportRepository);

                // PERIODIC
                CreatePous(CommonResources.LocalizationResources.PeriodicTask, reportRepository.GetPeriodicPOUsData(), width, height, ++currentLevel, tocTitle);

                // EVENTS
                CreatePous(CommonResources.LocalizationResources.Events, reportRepository.GetEventsPOUsData(), width, height, ++currentLevel, tocTitle);

                // FREE FB
                CreatePous(CommonResources.LocalizationResources.FreePous, reportRepository.GetFreePOUsData(), width, height, ++currentLevel, tocTitle);

                // UDF
                CreatePous(CommonResources.LocalizationResources.UserFunctionPous, reportRepository.GetUserFunctionPOUsData(), width, height, ++currentLevel, tocTitle);

                // UDFB
                CreatePous(CommonResources.LocalizationResources.UserFunctionBlockPous, reportRepository.GetUserFunctionBlockPOUsData(), width, height, ++currentLevel, tocTitle);
            }

            /// <summary>
            /// Adds one task group: a group title band at level pousLevel, then one nested band per
            /// POU in the order given. Project dirty tracking is stacked off while controllers are
            /// created and rungs are rendered, and the finally block restores it even when
            /// rendering throws.
            /// </summary>
            private void CreatePous(
                string groupName,
                IEnumerable<ProgramOrganizationUnits> data,
                float width,
                float height,
                int pousLevel,
                XRControl tocParent,
                IReportRepository repository = null)
            {
                // A null or empty group adds no title at all, so empty task kinds do not appear in
                // the chapter.
                if (data == null)
                {
                    return;
                }

                // Materialized once so the emptiness check and the loop below do not enumerate the
                // source twice.
                var pousArray = data.ToArray();

                if (pousArray.Length == 0)
                {
                    return;
                }

                var projectDirtyService = ServiceLocator.Current.GetInstance<IProjectDirtyService>();

                try
                {
                    // Must pair with StackActivation in the finally block; any code added inside
                    // the try runs while tracking is stacked off.
                    projectDirtyService.StackDeactivation();

                    var reportPictureSize = new Size(width, height);
                    var pouGroupTitleLevel = GroupTitleLevel;
                    // The first group sits 15 units from the top and later groups 3; only groups
                    // after the first get a page break before them.
                    var pouGroupTitleTop = pousLevel == 0 ? 15F : 3F;

                    // For any pousLevel other than 0 this overload restarts _usedHeight at zero
                    // before adding the title, so from the second group on the estimate restarts
                    // on the new page; pouGroupTitleToc becomes the parent TOC entry for each POU
                    // title.
                    var pouGroupTitle = CreateTitle(groupName, null, pouGroupTitleTop, width, pousLevel, pouGroupTitleLevel, ref _usedHeight, tocParent, out var pouGroupTitleToc, conditionToAddAPageBreakBefore: () => pousLevel != 0);

                    Bands.AddRange(new Band[] { pouGroupTitle });

                    // Level of the next POU band within the group. It advances only after a switch
                    // branch reaches break, so a POU left with continue leaves the next POU on the
                    // same level.
                    var currentLevel = 0;
                    foreach (var pou in pousArray)
                    {
                        // Per-iteration copy captured by the page-break lambdas, so each lambda
                        // stays tied to this POU's level even if it runs after currentLevel
                        // changes; the first POU of a group gets no page break and later ones do.
                        var innerGroupLevel = currentLevel;

                        switch (pou)
                        {
                            // Grafcet function blocks are drawn as pictures only when a repository
                            // was supplied; without one a GrafcetPou falls through to the default
                            // branch. A null diagram skips the POU entirely, with no title.
                            case GrafcetPou fbGrafcetPou when repository != null:
                                var diagram = repository.GetFbGrafcetDiagram(fbGrafcetPou, reportPictureSize);
                                if (diagram == null)
                                {
                                    continue;
                                }

                                // The title comes from the display helper because no controller is
                                // created in this branch; the group name is shown as a subtitle
                                // under it.
                                var diagramTitleText = PouRungNameHelper.PouDisplayedName(pou, PouType.Fb);
                                var diagramFbTitle = CreateTitle(diagramTitleText, groupName, 0, width, currentLevel, PouTitleLevel, ref _usedHeight, pouGroupTitleToc, out var grafcetToc, conditionToAddAPageBreakBefore: () => innerGroupLevel > 0);

                                pouGroupTitle.Bands.AddRange(new[] { diagramFbTitle });

                                GrafcetDiagrams(diagramFbTitle, diagram, reportPictureSize, grafcetToc);

                                // Releases the repository's diagram data once the picture, step
                                // and transition bands have been built from it.
                                repository.ReleaseReportGrafcetDiagramData(diagram);
                                break;
                            case UserFunctionBlockPou userDefinedFB:
                                // The controller supplies the display name, the definition and,
                                // for ladder POUs, the rung controllers; UnsubscribeEvent at the
                                // end of the branch detaches it once its bands are built.
                                var udfbpc = PouController.Create(PouType.UserFunctionBlock, userDefinedFB);
                                var pouNameUdfb = udfbpc.PouViewModel.DisplayedName;
                                var udfbTitle = CreateTitle(pouNameUdfb, groupName, 0.0F, width, currentLevel, PouTitleLevel, ref _usedHeight, pouGroupTitleToc, out var udfbRungsToc, conditionToAddAPageBreakBefore: () => innerGroupLevel > 0);

                                pouGroupTitle.Bands.AddRange(new[] { udfbTitle });

                                // One counter for every band under this block's title: properties
                                // get level 0, then inputs/outputs 1, parameters 2, local
                                // variables 3, and rungs continue from 4, so they print in that
                                // order.
                                var udfbRung = -1;

                                udfbTitle.Bands.AddRange(new[] { CreateUserFunctionPouDescription((UserFunctionBlockPouController)udfbpc, 0, width, ++udfbRung, udfbRungsToc) });

                                // For a protected block only the properties table and a protection
                                // notice are printed; interface, variables and logic are left out.
                                if (!userDefinedFB.IsProtected)
                                {
                                    udfbTitle.Bands.AddRange(new[] { CreateUserFunctionBlockPouInputsOutputs(userDefinedFB, 0, width, ++udfbRung, udfbRungsToc) });

                                    udfbTitle.Bands.AddRange(new[] { CreateUserFunctionPouParameters(userDefinedFB, 0, width, ++udfbRung, udfbRungsToc) });

                                    udfbTitle.Bands.AddRange(new[] { CreateUserFunctionPouVariables(userDefinedFB, 0, width, ++udfbRung, udfbRungsToc) });

                                    // Only IL/ladder controllers have rungs; for any other
                                    // controller this moves straight on to the next POU and skips
                                    // the level increment at the end of the loop.
                                    if (!(udfbpc is IlLadderController udfbIlLadderController))
                                    {
                                        continue;
                                    }

                                    // Rungs use PouType.Il naming, so a rung with no displayed
                                    // name is labelled from the POU resource text plus its index,
                                    // and here the first rung's index is 4, after the four
                                    // property bands.
                                    foreach (var rungData in udfbIlLadderController.Pou.RungEntities)
                                    {
                                        var udfbRungDetail = CreateRungDetailReportBand(udfbIlLadderController, width, height, ++udfbRung, rungData, PouType.Il, udfbRungsToc);
                                        udfbTitle.Bands.AddRange(new[] { udfbRungDetail });
                                    }
                                }
                                else
                                {
                                    udfbTitle.Bands.AddRange(new[] { CreateProtectedUdfInfoLabel(0, width, ++udfbRung, udfbRungsToc) });
                                }

                                udfbpc.UnsubscribeEvent();
                                break;
                            // Same layout as the block branch, except that a function shows its
                            // return value where a block shows inputs and outputs; an unprotected
                            // function's rungs also start at index 4.
                            case UserFunctionPou userDefineUdf:
                                var udfpc = PouController.Create(PouType.UserFunction, userDefineUdf);
                                var udfTitleText = udfpc.PouViewModel.DisplayedName;
                                var udfTitle = CreateTitle(udfTitleText, groupName, 0.0F, width, currentLevel, PouTitleLevel, ref _usedHeight, pouGroupTitleToc, out var udfRungsToc, conditionToAddAPageBreakBefore: () => innerGroupLevel > 0);

                                pouGroupTitle.Bands.AddRange(new[] { udfTitle });

                                var udfRung = -1;

                                udfTitle.Bands.AddRange(new[] { CreateUserFunctionPouDescription((UserFunctionPouController)udfpc, 0, width, ++udfRung, udfRungsToc) });

                                if (!userDefineUdf.IsProtected)
                                {
                                    udfTitle.Bands.AddRange(new[] { CreateUserFunctionPouReturnValue(userDefineUdf, 0, width, ++udfRung, udfRungsToc) });
                                    udfTitle.Bands.AddRange(new[] { CreateUserFunctionPouParameters(userDefineUdf, 0, width, ++udfRung, udfRungsToc) });
                                    udfTitle.Bands.AddRange(new[] { CreateUserFunctionPouVariables(userDefineUdf, 0, width, ++udfRung, udfRungsToc) });

                                    if (!(udfpc is IlLadderController udfIlLadderController))
                                    {
                                        continue;
                                    }

                                    foreach (var rungData in udfIlLadderController.Pou.RungEntities)
                                    {
                                        var udfRungDetail = CreateRungDetailReportBand(udfIlLadderController, width, height, ++udfRung, rungData, PouType.Il, udfRungsToc);
                                        udfTitle.Bands.AddRange(new[] { udfRungDetail });
                                    }
                                }
                                else
                                {
                                    udfTitle.Bands.AddRange(new[] { CreateProtectedUdfInfoLabel(0, width, ++udfRung, udfRungsToc) });
                                }
                                udfpc.UnsubscribeEvent();
                                break;
                            // Any other POU is opened through an IL controller; only its rungs are
                            // printed under its title, with rung indexes starting at 0.
                            default:
                                var pc = PouController.Create(PouType.Il, pou);

                                var pouTitleText = pc.PouViewModel.DisplayedName;
                                var pouTitle = CreateTitle(pouTitleText, groupName, 0.0F, width, currentLevel,
                                    PouTitleLevel, ref _usedHeight, pouGroupTitleToc, out var rungsToc,
                                    conditionToAddAPageBreakBefore: () => innerGroupLevel > 0);

                                pouGroupTitle.Bands.AddRange(new[] {pouTitle});

                                // A POU whose controller is not an IL/ladder controller keeps its
                                // title but gets no rung bands.
                                if (!(pc is IlLadderController ilLadderController))
                                {
                                    continue;
                                }

                                var rung = -1;

                                foreach (var rungData in ilLadderController.Pou.RungEntities)
                                {
                                    var rungDetail = CreateRungDetailReportBand(ilLadderController, width, height,
                                        ++rung, rungData, PouType.Il, rungsToc);
                                    pouTitle.Bands.AddRange(new[] {rungDetail});
                                }

                                pc.UnsubscribeEvent();
                                break;
                        }

                        ++currentLevel;
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    // Undoes the StackDeactivation call made at the top of the try block, whether
                    // the group finished or threw.
                    projectDirtyService.StackActivation();
                }
            }

            #region Reporting title, group of POUs

            /// <summary>
            /// Chapter title overload: builds a plain detail band wrapped in a page-break
            /// decorator, whose condition decides whether a page break comes first. When a band is
            /// produced, its height plus SpaceBetweenSubReport is added to usedHeight; the TOC
            /// entry is returned whether or not a band was created.
            /// </summary>
            private static SombDetailBand CreateTitle(
                string title,
                float top,
                float width,
                uint titleLevel,
                XRControl tocParent,
                out XRControl mainTitleToc,
                Func<bool> conditionToAddPageBreakBefore,
                ref double usedHeight)
            {
                var titleBuilder = new TitleBuilder(title, titleLevel, top, width, tocParent);
                var titleBand = new TitleBandBuilder(titleBuilder);
                var pageBreakTitleBand = new PageBreakDecorator(titleBand, conditionToAddPageBreakBefore);
                var sombDetailTitle = pageBreakTitleBand.CreateSombDetailBand();

                mainTitleToc = titleBand.TableOfContent;

                if (sombDetailTitle != null)
                {
                    usedHeight += sombDetailTitle.HeightF + SpaceBetweenSubReport;
                }

                return sombDetailTitle;
            }

            /// <summary>
            /// Rung title overload: it uses RungTitleLevel, adds no page break and no spacing, and
            /// adds only the title's height to usedHeight. Callers passing a local usedHeight, such
            /// as the user function tables, leave _usedHeight untouched.
            /// </summary>
            private static SombDetailReportBand CreateTitle(string title, float top, float width, int detailReportBandLevel, XRControl parentToc, ref double usedHeight)
            {
                var titleBuilder = new TitleBuilder(title, RungTitleLevel, top, width, parentToc);
                var titleBand = new TitleBandBuilder(titleBuilder);
                var drBuilder = new DetailReportBandBuilder(detailReportBandLevel, titleBand);
                var drTitle = drBuilder.CreateDetailReportBand();
                usedHeight += titleBand.Height;
                return drTitle;
            }

            /// <summary>
            /// POU and group title overload. An optional subtitle is shown under the title, a page
            /// break comes first when the condition returns true, and the band goes at
            /// detailReportBandLevel. For any level other than 0, usedHeight restarts at zero
            /// before the title height and SpaceBetweenSubReport are added; for example, a title 30
            /// high at level 2 leaves usedHeight at 45.
            /// </summary>
            private static SombDetailReportBand CreateTitle(string title, string subtitle, float top, float width, int detailReportBandLevel, uint titleLevel, ref double usedHeight, XRControl parentToc, out XRControl innerChildrenToc, Func<bool> conditionToAddAPageBreakBefore)
            {
                var titleBuilder = new TitleBuilder(title, titleLevel, top, width, parentToc);
                TitleBandBuilder band;
                if (String.IsNullOrEmpty(subtitle))
                {
                    band = new TitleBandBuilder(titleBuilder);
                }
                else
                {
                    var subTitleBuilder = new LabelBuilder(subtitle, width);
                    band = new TitleBandBuilder(titleBuilder, subTitleBuilder);
                }
                var pageBreakTitleBand = new PageBreakDecorator(band, conditionToAddAPageBreakBefore);
                var drBuilder = new DetailReportBandBuilder(detailReportBandLevel, pageBreakTitleBand);
                var drTitle = drBuilder.CreateDetailReportBand();
                innerChildrenToc = band.TableOfContent;
                if (detailReportBandLevel != 0)
                {
                    usedHeight = 0;
                }
                usedHeight += band.Height + SpaceBetweenSubReport;
                return drTitle;
            }

            /// <summary>
            /// Title overload for Grafcet step and transition headings: no page break and no height
            /// bookkeeping; it returns the band and the TOC entry that nested titles attach to.
            /// </summary>
            private static SombDetailReportBand CreateTitle(string title, float top, float width, int reportDetailBandLevel, uint titleLevel, XRControl parentToc, out XRControl innerChildrenToc)
            {
                var titleBuilder = new TitleBuilder(title, titleLevel, top, width, parentToc);
                var titleBand = new TitleBandBuilder(titleBuilder);
                var drBuilder = new DetailReportBandBuilder(reportDetailBandLevel, titleBand);
                var drTitle = drBuilder.CreateDetailReportBand();
                innerChildrenToc = titleBand.TableOfContent;
                return drTitle;
            }

            #endregion Reporting title, group of POUs

            #region Reporting program logic -> Grafcet

            /// <summary>
            /// Lays out one Grafcet function block under parentBand: the diagram picture through
            /// the chosen strategy, then a steps band and a transitions band. The picture is
            /// compared with two boxes: the small box is what remains of the page after
            /// _usedHeight, minus a Heading1 height for the first child's first diagram; the big
            /// box is a full page. For example, a page 1000 high with 200 used gives boxes 800 and
            /// 1000 high.
            /// </summary>
            private void GrafcetDiagrams(SombDetailReportBand parentBand, ReportGrafcetDiagramData diagram, Size reportSize, XRControl parentToc)
            {
                if (diagram == null)
                {
                    return;
                }

                // A missing image buffer gives a 0 by 0 box; then no picture is placed, but steps
                // and transitions are still added.
                var diagramWidth = diagram.ImageBuffer?.Width ?? 0;
                var diagramHeight = diagram.ImageBuffer?.Height ?? 0;

                var diagramLocation = new Point();
                var diagramSize = new Size(diagramWidth, diagramHeight);
                var diagramRect = new Rect(diagramLocation, diagramSize);

                var titleHeight = _usedHeight;
                Rect reportPageSmallBox;
                if (_isFirstChild)
                {
                    reportPageSmallBox = new Rect(diagramLocation, new Size(reportSize.Width, reportSize.Height - titleHeight - ReportFont.Heading1.Height));
                    _isFirstChild = false;
                }
                else
                {
                    reportPageSmallBox = new Rect(diagramLocation, new Size(reportSize.Width, reportSize.Height - titleHeight));
                }

                Rect reportPageBigBox = new Rect(diagramLocation, reportSize);

                // Band level counter shared with the picture strategy, which advances it by ref
                // for the bands it adds; steps and transitions take the levels after it.
                var bandIndex = 0;
                if (diagram.ImageBuffer != null)
                {
                    SetupPictureStrategy(diagramRect, reportPageSmallBox, reportPageBigBox, diagram);

                    _grafcetPictureStrategy.Apply(parentBand, ref bandIndex);

                    diagram.ImageBuffer.Freeze();
                }

                // Steps and transitions are listed only when the diagram's controller is a
                // GrafcetController; otherwise the method ends after the picture.
                if (!(diagram.Controller is GrafcetController grafcetController))
                {
                    return;
                }

                // Step and transition rungs are laid out against the full page size, not the space
                // left by the picture.
                var pageWidth = (float)reportPageBigBox.Width;
                var pageHeigth = (float)reportSize.Height;

                // Steps take the next level after the picture bands, and AddGrafcetTransitions
                // increments the index it receives, so transitions land one level higher; for
                // example, bandIndex 2 after the picture gives steps level 3 and transitions level
                // 4.
                var grafcetSteps = AddGrafcetSteps(grafcetController, pageWidth, pageHeigth, parentToc, ++bandIndex);
                if (grafcetSteps != null)
                {
                    parentBand.Bands.AddRange(new Band[] { grafcetSteps });
                }

                var grafcetTransitions = AddGrafcetTransitions(grafcetController, pageWidth, pageHeigth, parentToc, bandIndex);
                if (grafcetTransitions != null)
                {
                    parentBand.Bands.AddRange(new Band[] { grafcetTransitions });
                }

                if (diagram.ImageBuffer != null)
                {
                    diagram.ImageBuffer.Clear();
                }
            }

            /// <summary>
            /// Chooses how the Grafcet picture is placed by comparing the image box with the small
            /// box (rest of the current page) and the big box (full page): normal size on the
            /// current page, scaled to fit one page, or cut into slices shown with continuation
            /// arrows. In the remaining oversize case, an image at least as wide as it is tall is
            /// scaled and a taller one is sliced. The chosen strategy is then configured with the
            /// same three boxes and the bitmap.
            /// </summary>
            private void SetupPictureStrategy(Rect imageBox, Rect reportPageSmallBox, Rect reportPageBigBox, ReportGrafcetDiagramData diagram)
            {
                if (imageBox.IsSmaller(reportPageSmallBox))
                {
                    _grafcetPictureStrategy = new PictureInOnePageStrategy(PictureInOnePageStrategy.OnePageMode.Normal);
                }
                else if (imageBox.IsBetween(reportPageSmallBox, reportPageBigBox))
                {
                    _grafcetPictureStrategy = new PictureInOnePageStrategy(PictureInOnePageStrategy.OnePageMode.Scale);
                }
                else if (imageBox.IsBigger(reportPageBigBox))
                {
                    if (imageBox.IsBiggerInWidth(reportPageBigBox) && !imageBox.IsBiggerInHeight(reportPageBigBox))
                    {
                        // Jugé peu probable
                        _grafcetPictureStrategy = new PictureInOnePageStrategy(PictureInOnePageStrategy.OnePageMode.Scale);
                    }
                    else if (!imageBox.IsBiggerInWidth(reportPageBigBox) && imageBox.IsBiggerInHeight(reportPageBigBox))
                    {
                        // On ne peut pas encoder une image de hauteur > 32767.
                        // La syntele peut créer des images jusqu'à 5*32767 de haut.
                        // On découpe l'image en sous images dont la hauteur est encodable.
                        _grafcetPictureStrategy = new PictureInMultiPagesStrategy(PictureInMultiPagesStrategy.MultiPageMode.ShowArrows,
                            SubdivideBitmapSource(imageBox, reportPageSmallBox, reportPageBigBox, diagram.CellSize.Height, diagram.ImageBuffer));
                    }
                    else
                    {
                        // Décision prix à 50/50. Malgré tout, en verticale, il paraît plus naturel de suivre l'orientation du sens d'écriture (le haut en bas).
                        if (imageBox.Width >= imageBox.Height)
                        {
                            _grafcetPictureStrategy = new PictureInOnePageStrategy(PictureInOnePageStrategy.OnePageMode.Scale);
                        }
                        else
                        {
                            // On ne peut pas encoder une image de hauteur > 32767.
                            // La syntele peut créer des images jusqu'à 5*32767 de haut.
                            // On découpe l'image en sous images dont la hauteur est encodable.
                            _grafcetPictureStrategy = new PictureInMultiPagesStrategy(PictureInMultiPagesStrategy.MultiPageMode.ShowArrows,
                                SubdivideBitmapSource(imageBox, reportPageSmallBox, reportPageBigBox, diagram.CellSize.Height, diagram.ImageBuffer));
                        }
                    }
                }

                _grafcetPictureStrategy.Configure(imageBox, reportPageSmallBox, reportPageBigBox, diagram.ImageBuffer);
            }

            /// <summary>
            /// Cuts a tall bitmap into vertical slices for multi-page display. If the image is
            /// wider than the small box, the bitmap, row height and total height are first scaled
            /// by ratio = small width / image width. The first slice gets a fixed first-row
            /// allowance (scaled) plus as many whole rows as fit in the rest of the small box,
            /// later slices take whole rows that fit a big box, and the last takes what remains, so
            /// cuts fall on row boundaries.
            /// </summary>
            private static BitmapSource[] SubdivideBitmapSource(Rect imageBox, Rect pageSmallBox, Rect pageBigBox, double rowHeight, BitmapSource bs)
            {
                // All three boxes must differ from default, the bitmap must be non-null and the
                // row height positive; otherwise an argument exception is thrown before any
                // slicing.
                if (imageBox == default)
                {
                    throw new ArgumentException("imageBox");
                }

                if (pageSmallBox == default)
                {
                    throw new ArgumentException("pageSmallBox");
                }

                if (pageBigBox == default)
                {
                    throw new ArgumentException("pageBigBox");
                }

                if (bs == null)
                {
                    throw new ArgumentNullException("bs");
                }

                if (rowHeight <= 0)
                {
                    throw new ArgumentException("RowHeight must be greather than 0");
                }


                var imageHeight = imageBox.Height;

                BitmapSource transformBitmapSource = bs;
                var ratio = 1.0;
                // The ratio comes from widths in device-independent units, while the new total
                // height uses the bitmap's PixelHeight; both are multiplied by the same ratio, and
                // from here on slices are cropped from the TransformedBitmap instead of the
                // original.
                if (pageSmallBox.Width < imageBox.Width)
                {
                    ratio = pageSmallBox.Width / imageBox.Width;
                    imageHeight = (bs.PixelHeight * ratio);
                    rowHeight *= ratio;
                    transformBitmapSource = new TransformedBitmap(bs, new ScaleTransform(ratio, ratio));
                }


                var crops = new HashSet<Rect>();
                var isFirst = true;
                var currentTop = 0.0;
                var firstRowHeight = 40.0 * ratio;
                var listBoxHeight = pageSmallBox.Height - firstRowHeight;
                var remainingHeight = imageHeight;
                // Example: image box 800 wide, small box 600 by 900, big box 1000 high, row height
                // 50, bitmap 3000 pixels high. The ratio is 0.75, total height 2250, row height
                // 37.5 and first row 30. Slice 1 is 30 + 23 rows x 37.5 = 892.5, slice 2 is 26
                // rows = 975, and slice 3 is the remaining 382.5.
                while (remainingHeight > 0)
                {
                    double cropHeight;
                    if (listBoxHeight < remainingHeight)
                    {
                        var nRows = Math.Floor(listBoxHeight / rowHeight);
                        cropHeight = (isFirst ? firstRowHeight : 0) + (nRows * rowHeight);
                    }
                    else
                    {
                        cropHeight = remainingHeight;
                    }

                    remainingHeight -= cropHeight;

                    // Each slice spans the full width of the possibly scaled bitmap and starts
                    // where the previous one ended, so the slices tile the image from top to
                    // bottom.
                    var cropLocation = new Point(imageBox.Left, currentTop);
                    var cropSize = new Size(transformBitmapSource.Width, cropHeight);
                    var cropRect = new Rect(cropLocation, cropSize);
                    crops.Add(cropRect);

                    currentTop += cropHeight;

                    // After the first slice the full big box height applies, with no first-row
                    // allowance.
                    if (isFirst)
                    {
                        isFirst = false;
                        listBoxHeight = pageBigBox.Height; // à ce stade, on sait que l image est découpée, le reste de la place sur la page sera utilisée pour tout afficher
                    }
                }

                // Each rectangle is cropped from the same source builder, giving one BitmapSource
                // per slice.
                var bsBuilder = new BitmapSourceBuilder(transformBitmapSource);
                return crops.Select(rect => new BitmapSourceCropDecorator(bsBuilder, rect)).Select(cropBitmapSource => cropBitmapSource.BitmapSource()).ToArray();
            }

            /// <summary>
            /// Builds the Grafcet steps band: steps are sorted by step number, and each step's
            /// logic is cloned and opened in a step controller under the Grafcet controller. Steps
            /// with no rungs are skipped without a title. Returns null when the Grafcet has no
            /// steps, and the caller then adds nothing.
            /// </summary>
            private SombDetailReportBand AddGrafcetSteps(GrafcetController controller, float width, float height, XRControl parentToc, int bandIndexOrder)
            {
                var grafcetSteps = controller.Pou.GetElementsOfType<GrafcetNodeStep>()
                    .OrderBy(elt => elt.StepIlLadderPou.StepNumber)
                    .ToArray();

                if (grafcetSteps.Length <= 0)
                {
                    return null;
                }

                var grafcetStepTitle = CreateTitle(CommonResources.LocalizationResources.lblGrafcetSteps, 0, width, bandIndexOrder, GrafcetStepTitleLevel, parentToc, out var grafcetStepsToc);

                // One counter numbers both step titles and rung bands, and all of them go into the
                // steps band, so each step title is followed by its rungs in level order; two
                // steps with two rungs each give levels 0, 1, 2, then 3, 4, 5.
                var rung = -1;
                foreach (var grafcetStepNode in grafcetSteps)
                {
                    // The controller built for the report works on the Clone() result rather than
                    // on the object stored in the Grafcet node.
                    var clone = grafcetStepNode.StepIlLadderPou.Clone() as GrafcetStepPou;
                    var innerPouController = PouController.Create(PouType.Step, clone, controller) as StepPouController;
                    if (innerPouController?.Pou?.RungEntities == null || innerPouController.Pou.RungEntities.Count <= 0)
                    {
                        continue;
                    }

                    var pouTitleText = PouRungNameHelper.PouDisplayedName(clone, PouType.Step);
                    var pouTitle = CreateTitle(pouTitleText, 0, width, ++rung, GrafcetStepTitleLevel, grafcetStepsToc, out var stepRungsToc);

                    grafcetStepTitle.Bands.AddRange(new[] { pouTitle });

                    if (innerPouController.Pou.RungEntities != null)
                    {
                        foreach (var rungData in innerPouController.Pou.RungEntities)
                        {
                            var binderRungDetail = CreateRungDetailReportBand(innerPouController, width, height, ++rung, rungData, PouType.Step, stepRungsToc);
                            grafcetStepTitle.Bands.AddRange(new[] { binderRungDetail });
                        }
                    }

                    innerPouController.UnsubscribeEvent();
                }

                return grafcetStepTitle;
            }

            /// <summary>
            /// Builds the transitions band in the order the Grafcet stores its elements. Each
            /// transition's logic is cloned and opened in a transition controller. Its rungs go
            /// straight under the transitions title with no per-transition heading, numbered by one
            /// counter across all transitions. Returns null when there are no transitions.
            /// </summary>
            private SombDetailReportBand AddGrafcetTransitions(GrafcetController controller, float width, float height, XRControl parentToc, int bandIndexOrder)
            {
                // Elements is treated as a non-generic IEnumerable so OfType can pick the
                // transitions out of it.
                var grafcetTransitions = ((IEnumerable)controller.Pou.Elements).OfType<GrafcetTransition>()
                    .ToArray();
                if (grafcetTransitions.Length <= 0)
                {
                    return null;
                }

                // The level is incremented here, so this band sits one above the level the caller
                // passed.
                var grafcetTransitionTitle = CreateTitle(CommonResources.LocalizationResources.TransitionNodeName, 0, width, ++bandIndexOrder, GrafcetTransitionTitleLevel, parentToc, out var grafcetTransitionsToc);

                var rungI = -1;
                foreach (var grafcetTransition in grafcetTransitions)
                {
                    var clone = grafcetTransition.TransitionPou.Clone() as IlLadderPou;
                    var innerPouController = PouController.Create(PouType.Transition, clone, controller) as TransitionPouController;

                    if (innerPouController?.Pou?.RungEntities == null || innerPouController.Pou.RungEntities.Count <= 0)
                    {
                        continue;
                    }

                    foreach (var rungData in innerPouController.Pou.RungEntities)
                    {
                        var binderRungDetail = CreateRungDetailReportBand(innerPouController, width, height, ++rungI, rungData, PouType.Transition, grafcetTransitionsToc);
                        grafcetTransitionTitle.Bands.AddRange(new[] { binderRungDetail });
                    }

                    innerPouController.UnsubscribeEvent();
                }

                return grafcetTransitionTitle;
            }

            #endregion Reporting program logic -> Grafcet

            #region Reporting program logic -> IL

            /// <summary>
            /// Walks one rung's ladder elements. For contacts, coils, jumps, calls, function
            /// blocks, FOR elements, operators and comparators, it adds their variables to
            /// symbolDatas and sets the element's ReportFootnote to the id returned by
            /// CheckTextSize, empty when the text fits its cell. It also attaches PLC objects to
            /// device-based elements that have none. Connections, networks, breakpoints, comments
            /// and labels contribute nothing.
            /// </summary>
            private void AnalyzeLadderElements(
                RungController rungC,
                HashSet<ReportSymbolData> symbolDatas,
                HashSet<ReportFootNote> footNotes)
            {
                foreach (var elt in rungC.LadderElements)
                {
                    if (elt is DeviceBasedLadderElementViewModel currentElement)
                    {
                        // Only elements without a base object are resolved; the object from the
                        // first lookup becomes BaseObject when one is found.
                        if (currentElement.BaseObject == null)
                        {
                            var currentOrBaseObject = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(currentElement.Descriptor, false, true);
                            if (currentOrBaseObject != null)
                            {
                                currentElement.BaseObject = currentOrBaseObject;
                            }

                            // A second lookup with different flags; when it returns a different
                            // object from the first, that object becomes AdditionalObject.
                            var currentObject = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(currentElement.Descriptor, false, false);
                            if (currentObject != currentOrBaseObject)
                            {
                                currentElement.AdditionalObject = currentObject;
                            }
                            else
                            {
                                // Remove additionnal object, if it has been selected before
                                currentElement.AdditionalObject = null;
                            }
                        }
                    }

                    // Width available to the element's text: its width in cells times the
                    // configured cell width, cut to three quarters for function blocks and FOR
                    // elements. For example, a 2-cell element with cell width 60 allows 120, or 90
                    // for a function block.
                    var cellWidth = elt.Width * LadderSettings.CellWidth;

                    switch (elt.ElementType)
                    {
                        case ProgramElementTypes.Connection:
                        case ProgramElementTypes.Network:
                        case ProgramElementTypes.NetworkView:
                        case ProgramElementTypes.RungBreakpoint:
                        case ProgramElementTypes.RungComment:
                        case ProgramElementTypes.RungLabel:
                            break;
                        default:
                            switch (elt)
                            {
                                case LadderOperatorViewModel opElt:
                                    if (!string.IsNullOrEmpty(opElt.OperationExpression) && opElt.BinaryInstruction == null)
                                    {
                                        opElt.OperationInstruction = new List<BinaryInstruction>() { new BinaryInstruction(opElt.OperationExpression, isParsing: false) };
                                    }

                                    // When an operator holds several chained instructions, the
                                    // left operands of all but the last are collected, and those
                                    // addresses are dropped from the list below. The match is
                                    // exact text: s.Address comes from the operand's ToString, and
                                    // the filter values come from BaseVariable.
                                    var symbolsToFilter = new List<String>();
                                    if (opElt.OperationInstruction.Count() > 1)
                                    {
                                        for (var i = 0; i < opElt.OperationInstruction.Count() - 1; i++)
                                        {
                                            var operand = opElt.OperationInstruction[i].LeftOperand;
                                            if (operand.IsVariable)
                                            {
                                                symbolsToFilter.Add(operand.Variable.BaseVariable);
                                            }
                                        }
                                    }

                                    // Symbols go into a local set first so the filter can be
                                    // applied before merging; their addresses still enter
                                    // _addressAdded during the visit, so a filtered address is not
                                    // added by a later element of the same rung either.
                                    var operatorSymbolDatas = new HashSet<ReportSymbolData>();
                                    foreach (var binaryInstruction in opElt.OperationInstruction)
                                    {
                                        Visit(binaryInstruction, operatorSymbolDatas);
                                    }

                                    foreach (var s in operatorSymbolDatas)
                                    {
                                        if (symbolsToFilter.Contains(s.Address))
                                        {
                                            continue;
                                        }

                                        symbolDatas.Add(s);
                                    }

                                    // The whole expression text is measured against the element's
                                    // cell width.
                                    opElt.ReportFootnote = this.CheckTextSize(footNotes, opElt.OperationExpression, cellWidth);
                                    break;
                                // Comparators follow the same steps as operators, using the
                                // comparison expression and instructions.
                                case LadderComparatorViewModel copElt:
                                    if (!string.IsNullOrEmpty(copElt.ComparisonExpression) && copElt.BinaryInstruction == null)
                                    {
                                        copElt.ComparisonInstruction = new List<BinaryInstruction>() { new BinaryInstruction(copElt.ComparisonExpression, isParsing: false) };
                                    }

                                    var comparatorsymbolsToFilter = new List<String>();
                                    if (copElt.ComparisonInstruction.Count() > 1)
                                    {
                                        for (var i = 0; i < copElt.ComparisonInstruction.Count() - 1; i++)
                                        {
                                            var operand = copElt.ComparisonInstruction[i].LeftOperand;
                                            if (operand.IsVariable)
                                            {
                                                comparatorsymbolsToFilter.Add(operand.Variable.BaseVariable);
                                            }
                                        }
                                    }

                                    var comparatorSymbolDatas = new HashSet<ReportSymbolData>();
                                    foreach (var binaryInstruction in copElt.ComparisonInstruction)
                                    {
                                        Visit(binaryInstruction, comparatorSymbolDatas);
                                    }

                                    foreach (var s in comparatorSymbolDatas)
                                    {
                                        if (comparatorsymbolsToFilter.Contains(s.Address))
                                        {
                                            continue;
                                        }
                                        symbolDatas.Add(s);
                                    }

                                    copElt.ReportFootnote = this.CheckTextSize(footNotes, copElt.ComparisonExpression, cellWidth);
                                    break;
                                case LadderContactOrCoilViewModel mpuElt:
                                    // A pending descriptor or symbol is used in place of the
                                    // current one when it is non-empty and not just "%".
                                    var mpuDescriptor = !string.IsNullOrEmpty(mpuElt.FutureDescriptor) && mpuElt.FutureDescriptor != "%"
                                        ? mpuElt.FutureDescriptor
                                        : mpuElt.Descriptor;
                                    var mpuSymbol = !string.IsNullOrEmpty(mpuElt.FutureSymbol) && mpuElt.FutureSymbol != "%"
                                        ? mpuElt.FutureSymbol
                                        : mpuElt.Symbol;
                                    AddSymbolData(symbolDatas, mpuDescriptor, mpuSymbol, mpuElt.Comment);
                                    mpuElt.ReportFootnote = this.CheckTextSize(footNotes, mpuDescriptor, cellWidth);
                                    break;
                                case LadderJumpOrCallViewModel jucElt:
                                    var jucDescriptor = !string.IsNullOrEmpty(jucElt.FutureDescriptor) && jucElt.FutureDescriptor != "%"
                                        ? jucElt.FutureDescriptor
                                        : jucElt.Descriptor;
                                    // Jumps and calls list their target with an empty symbol.
                                    AddSymbolData(symbolDatas, jucDescriptor, string.Empty, jucElt.Comment);
                                    jucElt.ReportFootnote = this.CheckTextSize(footNotes, jucDescriptor, cellWidth);
                                    break;
                                case LadderFunctionBlockViewModel fbElt:
                                    var fbDescriptor = !string.IsNullOrEmpty(fbElt.FutureDescriptor) && fbElt.FutureDescriptor != "%"
                                        ? fbElt.FutureDescriptor
                                        : fbElt.Descriptor;
                                    var fbSymbol = !string.IsNullOrEmpty(fbElt.FutureSymbol) && fbElt.FutureSymbol != "%"
                                        ? fbElt.FutureSymbol
                                        : fbElt.Symbol;
                                    AddSymbolData(symbolDatas, fbDescriptor, fbSymbol, fbElt.Comment);
                                    fbElt.ReportFootnote = this.CheckTextSize(footNotes, fbDescriptor, cellWidth * 3 / 4.0);
                                    break;
                                // FOR elements list their expression text as the address, with an
                                // empty symbol.
                                case LadderForViewModel forElt:
                                    var forAddress = forElt.ForExpression;
                                    var forSymbol = string.Empty;
                                    AddSymbolData(symbolDatas, forAddress, forSymbol, forElt.Comment);
                                    forElt.ReportFootnote = this.CheckTextSize(footNotes, forAddress, cellWidth * 3 / 4.0);
                                    break;
                            }
                            break;
                    }
                }
            }

            /// <summary>
            /// Adds an address with the given symbol and comment unless it is null or empty,
            /// already listed in this rung, exactly "%", or starts with a double quote. For
            /// example, an address used by two elements of one rung is listed once, with the first
            /// element's comment.
            /// </summary>
            private void AddSymbolData(HashSet<ReportSymbolData> symbolDatas, string address, string symbol, string comment)
            {
                if (!String.IsNullOrEmpty(address) &&
                    !_addressAdded.Contains(address) &&
                    address != "%" &&
                    !address.StartsWith("\""))
                {
                    symbolDatas.Add(new ReportSymbolData(true, address, symbol, comment));
                    _addressAdded.Add(address);
                }

            }

            /// <summary>
            /// Uses the same filter as the overload above, but takes the symbol and comment from a
            /// PLC object lookup. They are used only when the found object's Address equals the
            /// given text exactly; otherwise the address is listed with an empty symbol and
            /// comment.
            /// </summary>
            private void AddSymbolData(HashSet<ReportSymbolData> symbolDatas, string address)
            {
                if (!String.IsNullOrEmpty(address) &&
                    !_addressAdded.Contains(address) &&
                    address != "%" &&
                    !address.StartsWith("\""))
                {
                    var plcObject = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(address, true, true);
                    if (plcObject != null && plcObject.Address == address)
                    {
                        symbolDatas.Add(new ReportSymbolData(true, plcObject.Address, plcObject.Symbol, plcObject.Comment));
                        _addressAdded.Add(plcObject.Address);
                    }
                    else
                    {
                        symbolDatas.Add(new ReportSymbolData(true, address, string.Empty, string.Empty));
                        _addressAdded.Add(address);
                    }
                }
            }

            /// <summary>
            /// Null variables are ignored; otherwise the variable's ToString text is treated as the
            /// address.
            /// </summary>
            private void AddSymbolData(HashSet<ReportSymbolData> symbolDatas, OperandVariable variable)
            {
                if (variable != null)
                {
                    AddSymbolData(symbolDatas, variable.ToString());
                }
            }

            /// <summary>
            /// Entry point of the recursive walk over one instruction: left, right and single
            /// operands are visited in that order.
            /// </summary>
            private void Visit(BinaryInstruction instruction, HashSet<ReportSymbolData> symbolDatas)
            {
                if (instruction != null)
                {
                    if (instruction.LeftOperand != null)
                    {
                        this.Visit(instruction.LeftOperand, symbolDatas);
                    }

                    if (instruction.RightOperand != null)
                    {
                        this.Visit(instruction.RightOperand, symbolDatas);
                    }

                    if (instruction.SingleOperand != null)
                    {
                        this.Visit(instruction.SingleOperand, symbolDatas);
                    }
                }
            }

            /// <summary>
            /// An operand may be a variable, a function block and an expression at once, and each
            /// applicable part is visited. Function blocks pass the same address filter and are
            /// listed with the operand's own symbol, plus a comment when a PLC object is found for
            /// the text.
            /// </summary>
            private void Visit(ComposedOperand operand, HashSet<ReportSymbolData> symbolDatas)
            {
                if (operand != null)
                {
                    if (operand.IsVariable)
                    {
                        AddSymbolData(symbolDatas, operand.Variable);
                    }

                    if (operand.IsFunctionBlock)
                    {
                        var fb = operand.FunctionBlock.ToString();

                        if (!string.IsNullOrEmpty(fb) &&
                            !_addressAdded.Contains(fb) &&
                            fb != "%" &&
                            !fb.StartsWith("\""))
                        {
                            var plcObject = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(fb, true, true);
                            var comment = plcObject != null
                                ? plcObject.Comment
                                : string.Empty;
                            symbolDatas.Add(new ReportSymbolData(true, fb, operand.Symbol, comment));
                            _addressAdded.Add(fb);
                        }
                    }

                    if (operand.IsExpression)
                    {
                        this.Visit(operand.Expression, symbolDatas);
                    }
                }
            }

            /// <summary>
            /// Binary expressions visit both sides. A unary expression with one operand adds it
            /// only when it is a variable, or lists "PID" plus its base variable under the PID
            /// operator; any other single operand adds nothing. Unary expressions with several
            /// operands visit each of them.
            /// </summary>
            private void Visit(OperandExpression expression, HashSet<ReportSymbolData> symbolDatas)
            {
                if (expression.IsBinary)
                {
                    this.Visit(expression.LeftOperand, symbolDatas);
                    this.Visit(expression.RightOperand, symbolDatas);
                }
                else
                {
                    if (expression.SingleOperand.Count == 1)
                    {
                        var operand = expression.SingleOperand.First();
                        if (operand.IsVariable)
                        {
                            this.Visit(operand, symbolDatas);
                        }
                        else if (expression.UnaryExpressionOperator == UnaryExpressionOperator.Pid && operand.Variable != null)
                        {
                            // The PID text goes through the lookup overload, so it gets a symbol
                            // and comment only if a PLC object has exactly that address.
                            AddSymbolData(symbolDatas, string.Format("PID {0}", operand.Variable.BaseVariable));
                        }
                    }
                    else
                    {
                        foreach (var operand in expression.SingleOperand)
                        {
                            this.Visit(operand, symbolDatas);
                        }
                    }
                }
            }

            /// <summary>
            /// Small heading for the footnote and variable lists: the text gets a colon through
            /// WithColon and is underlined in a 23-high label, and level orders it among the rung's
            /// other detail report bands.
            /// </summary>
            private static SombDetailReportBand CreateLabelDetailReportBand(string text, int level, float width)
            {
                var title = ReportControl.Label(
                    StringExtensions.WithColon(text),
                    ReportFont.NormalUnderline,
                    new ReportRect(0, 0, width, 23),
                    TextAlignment.MiddleLeft);

                var titleBand = new SombDetailBand { HeightF = 23 };
                titleBand.Controls.AddRange(
                    new XRControl[] { title });

                var drTitleBand = new SombDetailReportBand { Level = level, HeightF = 18 };
                drTitleBand.Bands.AddRange(new[]
                    { titleBand });

                return drTitleBand;
            }

            /// <summary>
            /// Returns a footnote id when text is wider than widthAvailable in the ladder address
            /// font, and an empty string otherwise. Identical text within a rung reuses its
            /// existing id, so two elements with the same long address share one footnote. New ids
            /// are the counter as an invariant-culture string, so a rung's first long text gets "1"
            /// and the next distinct one "2".
            /// </summary>
            private string CheckTextSize(HashSet<ReportFootNote> footNotes, string text, double widthAvailable)
            {
                if (!string.IsNullOrEmpty(text) && ReportControl.TextWidth(text, ReportFont.LadderAddress) > widthAvailable)
                {
                    ReportFootNote report = footNotes.FirstOrDefault(n => n.Text == text);
                    if (report != null)
                    {
                        return report.FootNoteId;
                    }

                    string id = _currentFootNoteId.ToString(CultureInfo.InvariantCulture);

                    footNotes.Add(new ReportFootNote { FootNoteId = id, Text = text });
                    _currentFootNoteId++;
                    return id;
                }

                return string.Empty;
            }

            /// <summary>
            /// A rung gets a description table when it has a main comment or a label.
            /// </summary>
            private static bool ShowRungDescription(RungEntity rungData) =>
                !string.IsNullOrEmpty(rungData.MainComment) ||
                !string.IsNullOrEmpty(rungData.Label);

            /// <summary>
            /// Builds one rung band: title, optional description, then a ladder picture or an
            /// instruction table, then footnotes and the variable list. The footnote counter,
            /// footnote and symbol sets and _addressAdded are reset first, so numbering and
            /// de-duplication are local to the rung. The ladder path fills footnotes and symbols
            /// while it analyses elements, before those bands are built at the end; the instruction
            /// path leaves both sets empty, so the two bands are omitted.
            /// </summary>
            private SombDetailReportBand CreateRungDetailReportBand(
                IlLadderController ilLadderController,
                float width,
                float height,
                int index,
                RungEntity rungEntity,
                PouType pouType,
                XRControl parentToc)
            {
                // Safe condition which already prevent a bug where rung band begins at the previous page
                // when its preciding rung do not show the description and large than the page
                if (index > 0)
                {
                    _usedHeight = 0;
                }

                _currentFootNoteId = 1;
                var footNotes = new HashSet<ReportFootNote>();
                var symbolDatas = new HashSet<ReportSymbolData>();
                _addressAdded.Clear();

                var rungDisplayedName = RungName(rungEntity, index, pouType);
                // Rung title at level index; only its height is added to _usedHeight, which
                // PrepareLadderElementsCollection later subtracts from the first frame's room.
                var rungDetail = CreateTitle(rungDisplayedName, 0, width, index, parentToc, ref _usedHeight);

                if (ShowRungDescription(rungEntity))
                {
                    var rungDescription = CreateRungDescription(width, rungEntity);
                    rungDetail.Bands.AddRange(new Band[] { rungDescription });
                    // The description's height also counts against the room left on this page for
                    // the ladder picture.
                    _usedHeight += rungDescription.HeightF;
                }

                if (rungEntity.IsLadderSelected)
                {
                    this.CreateLadderDiagram(rungDetail, ilLadderController, width, height, rungEntity, symbolDatas, footNotes);
                }
                else
                {
                    var rungInstructionLines = CreateInstructionLines(width, rungEntity);
                    rungDetail.Bands.AddRange(new Band[] { rungInstructionLines });
                }

                this.CreateFootNotesBand(rungDetail, width, footNotes);
                this.CreateSymbolsBand(rungDetail, width, symbolDatas);

                return rungDetail;
            }

            /// <summary>
            /// For main program rungs, an empty displayed name is replaced by the POU resource text
            /// followed by the rung index, so index 3 gives that text plus "3". Step and transition
            /// rungs use the helper's name as is, and any other POU type gets an empty name.
            /// </summary>
            private static string RungName(RungEntity entity, int count, PouType type)
            {
                string result;
                switch (type)
                {
                    // Cas particulier pour le programme principal
                    case PouType.Il:
                        result = string.IsNullOrEmpty(PouRungNameHelper.RungDisplayedName(entity, type))
                            ? $"{CommonResources.LocalizationResources.Pou}{count}"
                            : PouRungNameHelper.RungDisplayedName(entity, type);
                        break;
                    case PouType.Step:
                        result = PouRungNameHelper.RungDisplayedName(entity, type);
                        break;
                    case PouType.Transition:
                        result = PouRungNameHelper.RungDisplayedName(entity, type);
                        break;
                    default:
                        result = string.Empty;
                        break;
                }
                return result;
            }

            /// <summary>
            /// Two-column key/value table with a 90-wide key column and the value column taking the
            /// rest; only the comment and the label that are present become rows.
            /// </summary>
            private static SombDetailReportBand CreateRungDescription(float width, RungEntity rungData)
            {
                var rungDescripiton = new List<KeyValueData>();
                if (!string.IsNullOrEmpty(rungData.MainComment))
                {
                    rungDescripiton.Add(new KeyValueData(CommonResources.LocalizationResources.RungCommentHeader, rungData.MainComment));
                }

                if (!string.IsNullOrEmpty(rungData.Label))
                {
                    rungDescripiton.Add(new KeyValueData(CommonResources.LocalizationResources.Label, rungData.Label));
                }

                // Level 1 puts the description directly after the rung title and before the ladder
                // or instruction bands at level 2.
                var rungDescripitonBand = new TableBandOptions
                {
                    Level = 1,
                    FormatOptions = new List<CellFormatOptions>() {
                        new CellFormatOptions {Alignment = TextAlignment.MiddleLeft, Font = ReportFont.TableHeader, Width = 90, PropertyName = "Key"},
                        new CellFormatOptions {Alignment = TextAlignment.MiddleLeft, Font = ReportFont.TableContent, WidthPercent = 1, PropertyName = "Value"},
                    },
                    Values = rungDescripiton
                };

                return rungDescripitonBand.CreateBand(width);
            }

            /// <summary>
            /// Properties section of a user function or block: a title at level index followed by
            /// rows for the definition and the trimmed description, each only when present. The
            /// local usedHeight is discarded, so these sections leave _usedHeight unchanged.
            /// </summary>
            private static SombDetailReportBand CreateUserFunctionPouDescription(UserFunctionPouController userFunctionPouController, float top, float width, int index, XRControl parentToc)
            {
                var usedHeight = 0.0;
                var udfPouDescriptionBand = CreateTitle(CommonResources.LocalizationResources.UserFunctionProperties, top, width, index, parentToc, ref usedHeight);

                var udfDescription = new List<KeyValueData>();

                if (!string.IsNullOrEmpty(userFunctionPouController.Definition))
                {
                    udfDescription.Add(new KeyValueData(CommonResources.LocalizationResources.UserFunctionDefinition, userFunctionPouController.Definition));
                }

                if (!string.IsNullOrEmpty(userFunctionPouController.Pou.Description))
                {
                    udfDescription.Add(new KeyValueData(CommonResources.LocalizationResources.Description, userFunctionPouController.Pou.Description.Trim()));
                }

                var udfDescriptionOptions = new TableBandOptions
                {
                    Level = 1,
                    FormatOptions = new List<CellFormatOptions>()
                    {
                        new CellFormatOptions { Alignment = TextAlignment.TopLeft,  Font = ReportFont.TableHeader,  Width = 90, PropertyName = "Key" },
                        new CellFormatOptions { Alignment = TextAlignment.MiddleLeft, Font = ReportFont.TableContent, WidthPercent = 1, PropertyName = "Value" },
                    },
                    Values = udfDescription,
                };

                udfPouDescriptionBand.Bands.AddRange(new Band[] { udfDescriptionOptions.CreateBand(width) });
                return udfPouDescriptionBand;
            }

            /// <summary>
            /// Title band with the protection notice text, followed by a table built from default
            /// options.
            /// </summary>
            private static SombDetailReportBand CreateProtectedUdfInfoLabel(float top, float width, int index, XRControl parentToc)
            {
                var usedHeight = 0.0;
                var udfPouInfoProtectionLabel = CreateTitle(CommonResources.LocalizationResources.ProtectedUdfInfoLabel, top, width, index, parentToc, ref usedHeight);

                var udfPouLabelOptions = new TableBandOptions();

                udfPouInfoProtectionLabel.Bands.AddRange(new Band[] { udfPouLabelOptions.CreateBand(width) });
                return udfPouInfoProtectionLabel;
            }

            /// <summary>
            /// Lists each parameter as its displayed address against its compiled type, in the
            /// POU's parameter order.
            /// </summary>
            private static SombDetailReportBand CreateUserFunctionPouParameters(UserFunctionPou userFunctionPou, float top, float width, int index, XRControl parentToc)
            {
                var usedHeight = 0.0;
                var udfPouParametersBand = CreateTitle(CommonResources.LocalizationResources.UserFunctionObjectParameters, top, width, index, parentToc, ref usedHeight);

                var udfPouParametersOptions = new TableBandOptions()
                {
                    Level = 1,
                    FormatOptions = new List<CellFormatOptions>()
                    {
                        new CellFormatOptions { Alignment = TextAlignment.MiddleLeft, Font = ReportFont.TableHeader, Width = 90, PropertyName = "Key" },
                        new CellFormatOptions { Alignment = TextAlignment.MiddleLeft, Font = ReportFont.TableContent, WidthPercent = 1, PropertyName = "Value" },
                    },
                    Values = userFunctionPou.Parameters.Select(userFunctionObject => new KeyValueData(userFunctionObject.DisplayedAddress, userFunctionObject.CompiledType.ToString())).ToList()
                };

                udfPouParametersBand.Bands.AddRange(new Band[] { udfPouParametersOptions.CreateBand(width) });
                return udfPouParametersBand;
            }

            /// <summary>
            /// The title is printed in every case; the table with the return value's address and
            /// compiled type appears only when the POU has a return value.
            /// </summary>
            private static SombDetailReportBand CreateUserFunctionPouReturnValue(UserFunctionPou userFunctionPou, float top, float width, int index, XRControl parentToc)
            {
                var usedHeight = 0.0;
                var udfPouReturnValueBand = CreateTitle(CommonResources.LocalizationResources.UserFunctionObjectReturnValue, top, width, index, parentToc, ref usedHeight);

                if (userFunctionPou.ReturnValue != null)
                {
                    var udfPouExternalLocalVariablesOptions = new TableBandOptions()
                    {
                        Level = 1,
                        FormatOptions = new List<CellFormatOptions>()
                        {
                            new CellFormatOptions { Alignment = TextAlignment.MiddleLeft, Font = ReportFont.TableHeader,  Width = 90, PropertyName = "Key" },
                            new CellFormatOptions { Alignment = TextAlignment.MiddleLeft, Font = ReportFont.TableContent, WidthPercent = 1, PropertyName = "Value" },
                        },
                        Values = new List<KeyValueData>
                        {
                            new KeyValueData(userFunctionPou.ReturnValue.DisplayedAddress, userFunctionPou.ReturnValue.CompiledType.ToString())
                        }
                    };

                    udfPouReturnValueBand.Bands.AddRange(new Band[] { udfPouExternalLocalVariablesOptions.CreateBand(width) });
                }

                return udfPouReturnValueBand;
            }

            /// <summary>
            /// Lists each local variable as its displayed address against its compiled type, in the
            /// POU's variable order.
            /// </summary>
            private static SombDetailReportBand CreateUserFunctionPouVariables(UserFunctionPou userFunctionPou, float top, float width, int index, XRControl parentToc)
            {
                var usedHeight = 0.0;
                var udfPouParametersBand = CreateTitle(CommonResources.LocalizationResources.UserFunctionObjectLocalVariables, top, width, index, parentToc, ref usedHeight);
                var udfPouLocalVariablesOptions = new TableBandOptions()
                {
                    Level = 1,
                    FormatOptions = new List<CellFormatOptions>()
                    {
                        new CellFormatOptions { Alignment = TextAlignment.MiddleLeft,  Font = ReportFont.TableHeader,  Width = 90, PropertyName = "Key" },
                        new CellFormatOptions { Alignment = TextAlignment.MiddleLeft,  Font = ReportFont.TableContent, WidthPercent = 1, PropertyName = "Value" },
                    },
                    Values = userFunctionPou.Variables.Select(userFunctionObject => new KeyValueData(userFunctionObject.DisplayedAddress, userFunctionObject.CompiledType.ToString())).ToList()
                };

                udfPouParametersBand.Bands.AddRange(new Band[] { udfPouLocalVariablesOptions.CreateBand(width) });
                return udfPouParametersBand;
            }

            /// <summary>
            /// Two one-row tables: input names joined by commas, then output names joined the same
            /// way; an empty list gives an empty value cell.
            /// </summary>
            private static SombDetailReportBand CreateUserFunctionBlockPouInputsOutputs(UserFunctionBlockPou userFunctionBlockPou, float top, float width, int index, XRControl parentToc)
            {
                var usedHeight = 0.0;
                var udfbPouInputsOutputsBand = CreateTitle(CommonResources.LocalizationResources.UserFunctionBlockInputsOutputs, top, width, index, parentToc, ref usedHeight);

                var udfbPouInputsOptions = new TableBandOptions()
                {
                    Level = 1,
                    FormatOptions = new List<CellFormatOptions>()
                    {
                        new CellFormatOptions { Alignment = TextAlignment.MiddleLeft, Font = ReportFont.TableHeader, Width = 90, PropertyName = "Key" },
                        new CellFormatOptions { Alignment = TextAlignment.MiddleLeft, Font = ReportFont.TableContent, WidthPercent = 1, PropertyName = "Value" },
                    },
                    Values = new List<KeyValueData>()
                    {
                        new KeyValueData(CommonResources.LocalizationResources.UserFunctionBlockInputs, string.Join(",", userFunctionBlockPou.Inputs.Select(input => input.Name)))
                    }
                };

                udfbPouInputsOutputsBand.Bands.AddRange(new Band[] { udfbPouInputsOptions.CreateBand(width) });

                var udfbPouOutputsOptions = new TableBandOptions()
                {
                    Level = 1,
                    FormatOptions = new List<CellFormatOptions>()
                    {
                        new CellFormatOptions { Alignment = TextAlignment.MiddleLeft, Font = ReportFont.TableHeader, Width = 90, PropertyName = "Key" },
                        new CellFormatOptions { Alignment = TextAlignment.MiddleLeft, Font = ReportFont.TableContent, WidthPercent = 1, PropertyName = "Value" },
                    },
                    Values = new List<KeyValueData>()
                    {
                        new KeyValueData(CommonResources.LocalizationResources.UserFunctionBlockOutputs, string.Join(",", userFunctionBlockPou.Outputs.Select(input => input.Name)))
                    }
                };

                udfbPouInputsOutputsBand.Bands.AddRange(new Band[] { udfbPouOutputsOptions.CreateBand(width) });
                return udfbPouInputsOutputsBand;
            }
            /// <summary>
            /// Draws a ladder rung as one or more pictures. The rung controller is matched by
            /// entity id, and nothing is added if none matches. Elements are analysed first, so
            /// footnote ids and PLC objects are set on them before they are cloned into page
            /// frames; each non-null frame becomes a ReportLadderPanel drawn into a picture band.
            /// </summary>
            private void CreateLadderDiagram(SombDetailReportBand rungDetailReport, IlLadderController ilLadderController, float width, float height, RungEntity rungData, HashSet<ReportSymbolData> symbolDatas, HashSet<ReportFootNote> footNotes)
            {
                var ladderRung = ilLadderController.Rungs.FirstOrDefault(r => r.Entity.Id == rungData.Id);
                if (ladderRung == null)
                {
                    return;
                }

                this.AnalyzeLadderElements(ladderRung, symbolDatas, footNotes);

                var columnCount = ladderRung.LadderElements.ColumnCount;
                var rowCount = ladderRung.LadderElements.RowCount;

                List<LadderElementsCollection> ladderElementsCollections = PrepareLadderElementsCollection(ladderRung, width, height, rowCount, columnCount);

                var index = 1;
                foreach (var elementsCollection in ladderElementsCollections)
                {
                    if (elementsCollection != null)
                    {
                        var rc = new ReportLadderPanel { DataContext = elementsCollection };

                        // Frames after the first get a top continuation arrow and all but the last
                        // a bottom one; three frames give bottom only, both, then top only, and a
                        // single frame gets neither.
                        var displayTopArrow = index > 1;
                        var displayBottomArrow = index != ladderElementsCollections.Count;
                        // The panel's own arrows are hidden; CreateLadderPicture draws the arrows
                        // as separate shapes.
                        rc.TopArrowVisibility = Visibility.Collapsed;
                        rc.BottomArrowVisibility = Visibility.Collapsed;
                        // Panel height is the frame's row count times the cell height, with a
                        // minimum of one row; width is the whole rung's column count times the
                        // cell width plus 5, so every frame of a rung has the same width.
                        rc.Height = ((elementsCollection.RowCount == 0 ? 1 : elementsCollection.RowCount) * LadderSettings.CellHeight);
                        rc.Width = ((columnCount * LadderSettings.CellWidth) + 5);

                        var ladderPicture = CreateLadderPicture(rc, width, height, displayTopArrow, displayBottomArrow);
                        rungDetailReport.Bands.AddRange(new[] { ladderPicture });
                    }

                    ++index;
                }
            }

            /// <summary>
            /// Splits a rung into page-sized frames of rows. The first frame gets the rows that fit
            /// below _usedHeight and later frames the rows of a full page. Both are counted at a
            /// row height shrunk by the same factor the picture will be shrunk by to fit the width.
            /// A frame ends before any element that would cross its last row, so multi-row elements
            /// are not cut, and rows in each frame are renumbered from zero.
            /// </summary>
            private List<LadderElementsCollection> PrepareLadderElementsCollection(RungController rungC, float width, float height, int rowCount, int columnCount)
            {
                List<LadderElementsCollection> ladderElementsCollections = new List<LadderElementsCollection>();
                // For example, with cell height 40 and 30 rows, any height below 1080 splits the
                // rung.
                if ((height < rowCount * LadderSettings.CellHeight * 0.9)) //can be adjust
                {
                    var startIndex = 0;
                    int endIndex;

                    // Shrink factor when the rung is wider than the page: 12 columns of 60 (720)
                    // on width 500 give about 0.694; otherwise the factor is 1.
                    double bubbleScaleFactor = width < (columnCount * LadderSettings.CellWidth) ? width / (columnCount * LadderSettings.CellWidth) : 1;

                    // Example: height 800, _usedHeight 100, cell height 40 and factor 0.694 (about
                    // 27.8 per row). The first frame holds floor(666 / 27.8) = 23 rows, and later
                    // frames floor(732 / 27.8) = 26.
                    int rowPageCount = (int)Math.Floor((height - _usedHeight - 34) / (LadderSettings.CellHeight * bubbleScaleFactor));
                    int bigPageRowPageCount = (int)Math.Floor((height - 68) / (LadderSettings.CellHeight * bubbleScaleFactor));

                    endIndex = rowPageCount - 1;

                    // Frames continue until the start row passes rowCount; each next frame ends a
                    // full page of rows after the previous end.
                    while (startIndex <= rowCount)
                    {
                        // Elements that start inside the frame but end below endIndex move the
                        // frame's end to just above the highest of them. With endIndex 22, a 3-row
                        // element at row 21 makes the frame end at row 20, and the element moves
                        // whole to the next frame.
                        var lastElementsOfFrame = rungC.LadderElements.Where(elt => elt.Row >= startIndex && elt.Row <= endIndex && elt.Row + elt.Height - 1 > endIndex).ToArray();
                        if (lastElementsOfFrame.Any())
                        {
                            endIndex = lastElementsOfFrame.Min(elt => elt.Row) - 1;
                        }

                        var elementsCollection = new LadderElementsCollection(columnCount);

                        var copyStartIndex = startIndex;
                        var copyEndIndex = endIndex;

                        // Clones are used so renumbering rows leaves the rung's own elements
                        // unchanged.
                        foreach (var elt in rungC.LadderElements.Where(elt => elt.Row >= copyStartIndex && elt.Row <= copyEndIndex))
                        {
                            var hack = elt.Clone();
                            hack.Row = hack.Row - startIndex;
                            // Connections are read before Add and assigned back after it, so the
                            // clone keeps the connections it had before it was added to the
                            // collection.
                            var connection = hack.Connections;
                            elementsCollection.Add(hack);
                            hack.Connections = connection;
                        }


                        ladderElementsCollections.Add(elementsCollection);

                        startIndex = endIndex + 1;
                        endIndex = endIndex + bigPageRowPageCount;
                    }
                }
                else
                {
                    // When the rung fits, one frame holds clones of all elements at their original
                    // rows.
                    var elementsCollection = new LadderElementsCollection(columnCount);

                    foreach (var elt in rungC.LadderElements)
                    {
                        elementsCollection.Add(elt.Clone());
                    }


                    ladderElementsCollections.Add(elementsCollection);
                }

                return ladderElementsCollections;
            }

            /// <summary>
            /// Adds a footnote heading and the footnote table only when at least one text was too
            /// wide; levels 3 and 4 place them before the variable list.
            /// </summary>
            private void CreateFootNotesBand(SombDetailReportBand rungDetailReport, float width, HashSet<ReportFootNote> footNotes)
            {
                if (footNotes.Count <= 0)
                {
                    return;
                }

                var footnoteTitle = CreateLabelDetailReportBand(CommonResources.LocalizationResources.ReportLadderFootnote, 3, width);
                var footnoteBand = CreateFootNoteDetailReportBand(width, footNotes);
                rungDetailReport.Bands.AddRange(new Band[] { footnoteTitle, footnoteBand });
            }

            /// <summary>
            /// Adds the variable list heading and table only when the rung has symbols, ordered by
            /// address with NaturalStringComparer.
            /// </summary>
            private void CreateSymbolsBand(SombDetailReportBand rungDetailReport, float width, HashSet<ReportSymbolData> symbolDatas)
            {
                if (symbolDatas.Count <= 0)
                {
                    return;
                }

                var symbolsTitle = CreateLabelDetailReportBand(CommonResources.LocalizationResources.ReportLadderVariableList, 5, width);
                List<ReportSymbolData> symbolDatasByAddress;
                // ToList runs inside the using block so sorting has finished before the comparer
                // is disposed.
                using (var comparer = new NaturalStringComparer())
                {
                    symbolDatasByAddress = symbolDatas.OrderBy(s => s.Address, comparer).ToList();
                }
                var symbolBand = CreateSymbolDetailReportBand(width, symbolDatasByAddress);
                rungDetailReport.Bands.AddRange(new Band[] { symbolsTitle, symbolBand });
            }

            /// <summary>
            /// Turns a ladder panel into a picture band, keeping the aspect ratio while fitting it
            /// first to width and then to height. A 900 by 300 panel on width 600 becomes 600 by
            /// 200; with height 150 it then becomes 450 by 150. A panel with no height is treated
            /// as 100 high. Continuation arrows are black shapes above and below the picture, and a
            /// page break control goes with the top arrow.
            /// </summary>
            private static SombDetailReportBand CreateLadderPicture(Control rc, float width, float height, bool displayTopArrow, bool displayBottomArrow)
            {
                var ladderPictureSize = new Size(rc.Width, rc.Height > 0 ? rc.Height : 100);

                const int ArrowHeight = 34;
                if (ladderPictureSize.Width > width)
                {
                    ladderPictureSize.Height = (width * ladderPictureSize.Height) / ladderPictureSize.Width;
                    ladderPictureSize.Width = width;
                }

                if (ladderPictureSize.Height > height)
                {
                    ladderPictureSize.Width = (height * ladderPictureSize.Width) / ladderPictureSize.Height;
                    ladderPictureSize.Height = height;
                }

                AbstractXrControlBuilder topArrowShape = null;
                AbstractXrControlBuilder bottomArrowShape = null;

                // The top arrow spans the full width at ArrowHeight high; with a top arrow the
                // picture is placed at y 36 instead of 0.
                if (displayTopArrow)
                {
                    topArrowShape = new ShapeBuilder("M0,0 L1,1 L-1,1 Z M0,1 L1,2 L-1,2 Z",
                        new Rect(new Point(), new Size(width, ArrowHeight)), ArrowHeight, ArrowHeight, new SolidColorBrush(Color.FromRgb(0, 0, 0)), Stretch.Fill);
                }

                // The bottom arrow starts one unit below the picture's fitted height.
                if (displayBottomArrow)
                {
                    bottomArrowShape = new ShapeBuilder("M0,0 L1,1 L2,0 Z M0,1 L1,2 L2,1 Z",
                        new Rect(new Point(0, ladderPictureSize.Height + 1), new Size(width, ArrowHeight + 1)), ArrowHeight, ArrowHeight, new SolidColorBrush(Color.FromRgb(0, 0, 0)), Stretch.Fill);
                }

                var ladderImageBox = new Size(ladderPictureSize.Width, ladderPictureSize.Height);
                Rect adjustedLadderLocation = new Rect(new Point(0, displayTopArrow ? 36 : 0), ladderImageBox);

                var bsBuilder = new BitmapSourceControlBuilder(rc, ladderImageBox);
                var bmpBuilder = new BitmapBuilder(bsBuilder);
                var bLadderPicture = new PictureBoxBuilder(bmpBuilder, adjustedLadderLocation, ImageSizeMode.ZoomImage);

                var controlBuilders = new HashSet<AbstractXrControlBuilder>();
                if (displayTopArrow)
                {
                    controlBuilders.Add(topArrowShape);
                    controlBuilders.Add(new XRControlBuilder(new XRPageBreak()));
                }

                controlBuilders.Add(bLadderPicture);

                if (displayBottomArrow)
                {
                    controlBuilders.Add(bottomArrowShape);
                }

                // The band goes at level 2 inside the rung band, the same level the instruction
                // table uses for non-ladder rungs.
                var localDetal = new DetailBandBuilder(controlBuilders.ToArray());
                var localDetailReport = new DetailReportBandBuilder(
                    2,
                    localDetal);

                var ladderPictureBand = localDetailReport.CreateDetailReportBand();

                return ladderPictureBand;
            }

            /// <summary>
            /// Variable list table with one row per symbol, bound through the report band's
            /// DataSource. The address column is as wide as the widest address in the table font,
            /// clamped between KReport.KeyColumnFixedWidth and 300, and symbol and comment split
            /// the rest equally. For example, width 600 and a widest address of 120, above the
            /// fixed width, give columns of 120, 240 and 240.
            /// </summary>
            private static SombDetailReportBand CreateSymbolDetailReportBand(float width, IEnumerable<ReportSymbolData> symbolDatas)
            {
                float symbolAndAddressWidth = 0f;
                foreach (ReportSymbolData symbolData in symbolDatas)
                {
                    symbolAndAddressWidth = Math.Max(ReportControl.TextWidth(symbolData.Address, ReportFont.TableContent),
                        symbolAndAddressWidth);
                }

                float addressWidth = Math.Min(Math.Max(KReport.KeyColumnFixedWidth, symbolAndAddressWidth), 300);

                float fileFactor = (width - addressWidth) * 0.5f;

                float commentWidth = fileFactor;

                float symbolWidth = fileFactor;

                var addressCell = new XRTableCell { WidthF = addressWidth, TextAlignment = TextAlignment.MiddleLeft, Font = ReportFont.TableContent };
                var symbolCell = new XRTableCell { WidthF = symbolWidth, TextAlignment = TextAlignment.MiddleLeft, Font = ReportFont.TableContent };
                var commentCell = new XRTableCell { WidthF = commentWidth, TextAlignment = TextAlignment.MiddleLeft, Font = ReportFont.TableContent };
                // Cells bind to item properties by name, so these strings must match the
                // ReportSymbolData property names Address, Symbol and Comment.
                addressCell.DataBindings.Add(new XRBinding("Text", symbolDatas, "Address"));
                symbolCell.DataBindings.Add(new XRBinding("Text", symbolDatas, "Symbol"));
                commentCell.DataBindings.Add(new XRBinding("Text", symbolDatas, "Comment"));

                var headerRow = new XRTableRow { WidthF = width };
                headerRow.Cells.AddRange(new[] { addressCell, symbolCell, commentCell });

                var symbolTable = new XRTable { WidthF = width, HeightF = 18, Borders = BorderSide.None };
                symbolTable.Rows.AddRange(new[] { headerRow });

                var rungBand = new SombDetailBand { HeightF = 18 };
                rungBand.Controls.AddRange(new[] { symbolTable });

                var drFootNoteBand = new SombDetailReportBand { DataSource = symbolDatas, Level = 6, HeightF = 18 };
                drFootNoteBand.Bands.AddRange(new[] { rungBand });

                return drFootNoteBand;
            }

            /// <summary>
            /// Footnote table: 5% of the width for the id and 95% for the text, one row per
            /// footnote from the band's DataSource; the id cell may grow.
            /// </summary>
            private static SombDetailReportBand CreateFootNoteDetailReportBand(float width, HashSet<ReportFootNote> footNotes)
            {
                var idCell = new XRTableCell { WidthF = width * 0.05f, TextAlignment = TextAlignment.MiddleLeft, Font = ReportFont.TableContent, CanGrow = true };
                var textCell = new XRTableCell { WidthF = width * 0.95f, TextAlignment = TextAlignment.MiddleLeft, Font = ReportFont.TableContent };
                idCell.DataBindings.Add(new XRBinding("Text", footNotes, "FootNoteId"));
                textCell.DataBindings.Add(new XRBinding("Text", footNotes, "Text"));

                var headerRow = new XRTableRow { WidthF = width };
                headerRow.Cells.AddRange(new[] { idCell, textCell });

                var footnoteTable = new XRTable { WidthF = width, HeightF = 18, Borders = BorderSide.None };
                footnoteTable.Rows.AddRange(new[] { headerRow });

                var footnoteBand = new SombDetailBand { HeightF = 18 };
                footnoteBand.Controls.AddRange(new[] { footnoteTable });

                var drFootNoteBand = new SombDetailReportBand { DataSource = footNotes, Level = 4, HeightF = 18 };
                drFootNoteBand.Bands.AddRange(new[] { footnoteBand });

                return drFootNoteBand;
            }

            /// <summary>
            /// Table of IL instruction lines numbered from 0, with 5% of the width for the number,
            /// 45% for the instruction and 50% for the comment.
            /// </summary>
            private static SombDetailReportBand CreateInstructionLines(float width, RungEntity rungData)
            {
                var instructions = new List<ReportInstructionLineData>();
                const int MinIndexSize = 4;
                var numberLength = rungData.InstructionLines.Count.ToString(CultureInfo.InvariantCulture).Length;
                var count = 0;
                // The format is "D" plus the digit count of the line count, with at least 4
                // digits: 12 lines give "D4" and 12000 lines give "D5", which pads integers to
                // that many digits in .NET.
                var format = "D" + ((MinIndexSize < numberLength) ? numberLength : MinIndexSize);

                foreach (var instructionElt in rungData.InstructionLines)
                {
                    instructions.Add(new ReportInstructionLineData(count, format, instructionElt));
                    count++;
                }

                var numberCell = new XRTableCell { WidthF = width * 0.05f, TextAlignment = TextAlignment.MiddleLeft, Font = ReportFont.TableContent };
                var instructionLineCell = new XRTableCell { WidthF = width * 0.45f, TextAlignment = TextAlignment.MiddleLeft, Font = ReportFont.TableContent };
                var commentCell = new XRTableCell { WidthF = width * 0.50f, TextAlignment = TextAlignment.MiddleLeft, Font = ReportFont.TableContent };
                numberCell.DataBindings.Add(new XRBinding("Text", instructions, "Number"));
                instructionLineCell.DataBindings.Add(new XRBinding("Text", instructions, "Instruction"));
                commentCell.DataBindings.Add(new XRBinding("Text", instructions, "Comment"));

                var headerRow = new XRTableRow { WidthF = width };
                headerRow.Cells.AddRange(new[] { numberCell, instructionLineCell, commentCell });

                var symbolTable = new XRTable { WidthF = width, HeightF = 18, Borders = BorderSide.None };
                symbolTable.Rows.AddRange(new[] { headerRow });

                var rungBand = new SombDetailBand { HeightF = 18 };
                rungBand.Controls.AddRange(new[] { symbolTable });

                // Level 2 places the table after the description at level 1 and before the
                // footnotes and variable list.
                var drBlankLinesDetailReportBand = new SombDetailReportBand { DataSource = instructions, Level = 2, HeightF = 18 };
                drBlankLinesDetailReportBand.Bands.AddRange(new Band[] { rungBand });

                return drBlankLinesDetailReportBand;
            }
            #endregion Reporting program logic -> IL
        }
    }
}

/*
 * Checks an analytical structural model before calculation and reports each problem to an observer
 * as a ValidatorMessage of type Fatal or Warning, together with the elements involved.
 * RunValidation is the only public entry. It runs the bar, section, panel, material and load
 * checks in a fixed order and calls the settings-gated checks for supports, area load boundaries
 * and overlapping bars, so messages reach the observer in check order rather than by severity.
 * Messages about a section, panel section or material list that object first, followed by the bars
 * or panels that use it. The only state kept between calls is a per-instance cache of
 * PanelGeometry objects, which the support check uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using Autodesk.SMX.Core;
using Autodesk.SMX.Core.Schema;
using Schema = Autodesk.SMX.Core.Schema;

namespace Autodesk.SMX.Tools.Validation
{
    /// <summary>
    /// A Validator is built for one model and one observer. RunValidation may be called more than
    /// once, but the panel geometry cache in _Panels survives between calls.
    /// </summary>
    public class Validator
    {
        /// <summary>
        /// Receives every message posted by RunValidation and its helper checks. It must not be
        /// null, because messages are posted without a null check.
        /// </summary>
        IObserver _observer = null;
        /// <summary>
        /// Its Data holds the bars, panels, nodes, sections, materials, loads and supports that
        /// every check reads.
        /// </summary>
        Model _model = null;
        /// <summary>
        /// Cache of PanelGeometry keyed by panel id. GetPanelGeometry creates it lazily and keeps
        /// it for the lifetime of this Validator.
        /// </summary>
        Dictionary<int, PanelGeometry> _Panels = null;

        /// <summary>
        /// Built with the defaults of ValidatorSettings. No member of this class replaces it, so
        /// every Check flag read in RunValidation keeps that default.
        /// </summary>
        private ValidatorSettings _settings = new ValidatorSettings();

        /// <summary>
        /// Only stores the two references. No check runs until RunValidation is called.
        /// </summary>
        public Validator(Model model, IObserver observer)
        {
            _observer = observer;
            _model = model;
        }

        /// <summary>
        /// Returns nothing, so callers learn the outcome only from what the observer received. A
        /// failed check never stops later checks, so one model can produce many Fatal messages in a
        /// single run.
        /// </summary>
        public void RunValidation()
        {
            // Shared tolerance for bar length, database section dimensions and panel thickness
            // below. A value under eps is treated as zero.
            double eps = Geometry.Eps;

            // An empty model is reported as Fatal, but the method does not return. The remaining
            // checks still run over the empty collections, and the support and load checks can add
            // further messages.
            if (_model.Data.Bars.Count() == 0 && _model.Data.Panels.Count() == 0)
            {
                _observer.Message(new ValidatorMessage(ValidatorMessage.Messages.NoAnalyticalModel,
                    ValidatorMessage.MessageType.Fatal, new Element[0]));
            }

            // Runs before any bar check and posts its own messages at once, so support problems
            // reach the observer first.
            if (_settings.CheckSupports)
            {
                CheckSupports(_model, _observer);
            }

            // Bar problems are gathered during one pass over the bars and posted together after
            // it. Plain lists hold per-bar problems.
            var sectionsWithoutMaterials = new List<Schema.Element>();
            var zeroLenBars = new List<Schema.Element>();
            var withoutSectionBars = new List<Schema.Element>();
            // These dictionaries group bars by section id. Each list starts with the section
            // itself, followed by every bar that uses it. For section 7 used by bars 3 and 9, the
            // list is [section 7, bar 3, bar 9].
            var snapshotSectionsIds = new Dictionary<int, List<Schema.Element>>();
            var sectionsErrors = new Dictionary<int, List<Schema.Element>>();
            var sectionsWarnings = new Dictionary<int, List<Schema.Element>>();

            // vec is reused later to hold the cross product in the panel face test.
            Vector3D vec;
            foreach (var bar in _model.Data.Bars)
            {
                // A bar whose MaterialId has no entry in MaterialsById is collected once per bar,
                // whatever its section.
                if (!_model.Data.MaterialsById.ContainsKey(bar.MaterialId))
                {
                    sectionsWithoutMaterials.Add(bar);
                }

                // Difference between the start and end node coordinates. A bar whose two nodes
                // coincide, for example both at (1, 2, 0), has a vector of length 0 and is
                // flagged.
                vec = Schema.SMXModel.Node2Point3D(_model.Data.NodesById[bar.StartNode]) - Schema.SMXModel.Node2Point3D(_model.Data.NodesById[bar.EndNode]);
                if (vec.Length < eps)
                {
                    zeroLenBars.Add(bar);
                }

                // Section checks, including the missing-section case, run only when CheckSections
                // is set.
                if (_settings.CheckSections)
                {
                    var structType = bar.StructuralType;

                    // A bar whose SectionId is not found goes to withoutSectionBars. A found
                    // section is classified below.
                    if (_model.Data.SectionsById.TryGetValue(bar.SectionId, out Schema.Section sec))
                    {
                        // valid set to false sends the bar to the background calculation group.
                        // RSAWarning marks a section type and material pair recognised by the
                        // switch below. warning marks those recognised cases that are reported for
                        // fine results.
                        bool valid = true, warning = false, RSAWarning = false;
                        if (sec is Schema.SectionDB db)
                        {
                            // A database section is invalid when all three dimensions are below
                            // eps or its Database name is the empty string. Database sections
                            // never reach sectionsErrors or sectionsWarnings, because those
                            // branches sit inside the else part.
                            if ((db.RODim1 < eps && db.RODim2 < eps && db.RODim3 < eps) || db.Database == "")
                            {
                                valid = false;
                                if (!snapshotSectionsIds.ContainsKey(sec.Id))
                                {
                                    var sections = new List<Schema.Element>();
                                    sections.Add(sec);
                                    snapshotSectionsIds.Add(sec.Id, sections);
                                }

                                // The section is added only when its group is created, so each
                                // later bar appends once. The same pattern repeats for every
                                // grouped dictionary below.
                                snapshotSectionsIds[sec.Id].Add(bar);
                            }
                        }
                        else
                        {
                            if (sec is Schema.SectionParam secP)
                            {
                                // SectionType Other marks the section invalid. The switch has no
                                // case for it, so RSAWarning stays false for it.
                                var secType = secP.SectionType;

                                if (secType == Schema.SectionType.Other)
                                {
                                    valid = false;
                                }
                                // When this setting is off, RSAWarning stays false. Every valid
                                // parametric section then lands in sectionsErrors below.
                                if (_settings.CheckRSANotSupportedSections)
                                {
                                    // A section counts as tapered when it is of the
                                    // SectionParamTapered subtype. The flag matters in the cases
                                    // that set warning, and in the CZ case.
                                    bool secPTapered = secP is Schema.SectionParamTapered;
                                    // Each case sets RSAWarning only for the materials it names;
                                    // any other material leaves it false. warning is also set for
                                    // tapered sections in the Metal branches and for tapered
                                    // Concrete U sections. For DOUBLET it is set only when the bar
                                    // is a column, which ties the outcome to the bar as well as to
                                    // the section.
                                    switch (secP.SectionType)
                                    {
                                        case Schema.SectionType.I_SECTION:
                                            if (secP.MaterialType == Schema.MaterialType.Steel)
                                            {
                                                RSAWarning = true;
                                            }
                                            break;
                                        case Schema.SectionType.Z:
                                            if (secP.MaterialType == Schema.MaterialType.Steel)
                                            {
                                                RSAWarning = true;
                                            }
                                            break;
                                        case Schema.SectionType.ST_TEE_SHAPE:
                                            if (secP.MaterialType == Schema.MaterialType.Steel)
                                            {
                                                RSAWarning = true;
                                            }
                                            break;
                                        // Unlike the other steel cases, CZ recognises steel only
                                        // when the section is not tapered. A tapered steel CZ
                                        // leaves RSAWarning false and, being valid, goes to
                                        // sectionsErrors.
                                        case Schema.SectionType.CZ:
                                            if (secP.MaterialType == Schema.MaterialType.Steel && !secPTapered)
                                            {
                                                RSAWarning = true;
                                            }
                                            break;
                                        case Schema.SectionType.P:
                                            if (secP.MaterialType == Schema.MaterialType.Concrete)
                                            {
                                                RSAWarning = true;
                                            }
                                            break;
                                        case Schema.SectionType.RECT:
                                            if (secP.MaterialType == Schema.MaterialType.Steel)
                                            {
                                                RSAWarning = true;
                                            }
                                            else if (secP.MaterialType == Schema.MaterialType.Metal)
                                            {
                                                if (secPTapered) warning = true;
                                                RSAWarning = true;
                                            }
                                            break;
                                        case Schema.SectionType.R:
                                            if (secP.MaterialType == Schema.MaterialType.Steel)
                                            {
                                                RSAWarning = true;
                                            }
                                            else if (secP.MaterialType == Schema.MaterialType.Metal)
                                            {
                                                if (secPTapered) warning = true;
                                                RSAWarning = true;
                                            }
                                            break;
                                        case Schema.SectionType.H:
                                            if (secP.MaterialType == Schema.MaterialType.Metal)
                                            {
                                                if (secPTapered) warning = true;
                                                RSAWarning = true;
                                            }
                                            break;
                                        case Schema.SectionType.TR:
                                            if (secP.MaterialType == Schema.MaterialType.Steel)
                                            {
                                                RSAWarning = true;
                                            }
                                            else if (secP.MaterialType == Schema.MaterialType.Metal)
                                            {
                                                if (secPTapered) warning = true;
                                                RSAWarning = true;
                                            }
                                            break;
                                        case Schema.SectionType.Wood:
                                            if (secP.MaterialType == Schema.MaterialType.Steel)
                                            {
                                                RSAWarning = true;
                                            }
                                            break;
                                        case Schema.SectionType.Color:
                                            if (secP.MaterialType == Schema.MaterialType.Steel)
                                            {
                                                RSAWarning = true;
                                            }
                                            else if (secP.MaterialType == Schema.MaterialType.Metal)
                                            {
                                                if (secPTapered) warning = true;
                                                RSAWarning = true;
                                            }
                                            else if (secP.MaterialType == Schema.MaterialType.Concrete)
                                            {
                                                RSAWarning = true;
                                            }
                                            break;
                                        case Schema.SectionType.A:
                                            if (secP.MaterialType == Schema.MaterialType.Steel)
                                            {
                                                RSAWarning = true;
                                            }
                                            break;
                                        case Schema.SectionType.U:
                                            if (secP.MaterialType == Schema.MaterialType.Steel)
                                            {
                                                RSAWarning = true;
                                            }
                                            else if (secP.MaterialType == Schema.MaterialType.Metal)
                                            {
                                                if (secPTapered) warning = true;
                                                RSAWarning = true;
                                            }
                                            else if (secP.MaterialType == Schema.MaterialType.Concrete)
                                            {
                                                // Concrete U is the only concrete case that also
                                                // sets warning when tapered.
                                                if (secPTapered) warning = true;
                                                RSAWarning = true;
                                            }
                                            break;
                                        case Schema.SectionType.Tube:
                                            if (secP.MaterialType == Schema.MaterialType.Metal)
                                            {
                                                if (secPTapered) warning = true;
                                                RSAWarning = true;
                                            }
                                            break;
                                        case Schema.SectionType.RINGTUBE:
                                            if (secP.MaterialType == Schema.MaterialType.Metal)
                                            {
                                                if (secPTapered) warning = true;
                                                RSAWarning = true;
                                            }
                                            break;
                                        case Schema.SectionType.DOUBLET:
                                            if (secP.MaterialType == Schema.MaterialType.Steel)
                                            {
                                                RSAWarning = true;
                                            }
                                            else if (secP.MaterialType == Schema.MaterialType.Metal)
                                            {
                                                // structType comes from the bar, so two bars sharing
                                                // one tapered metal DOUBLET section can end up in
                                                // different places. A column adds to
                                                // sectionsWarnings; any other bar adds to no group.
                                                if (structType == Schema.BarStructuralType.Column)
                                                {
                                                    if (secPTapered) warning = true;
                                                }
                                                RSAWarning = true;
                                            }
                                            break;
                                        case Schema.SectionType.DUB_U:
                                            if (secP.MaterialType == Schema.MaterialType.Metal)
                                            {
                                                if (secPTapered) warning = true;
                                                RSAWarning = true;
                                            }
                                            break;
                                        case Schema.SectionType.Strip:
                                            if (secP.MaterialType == Schema.MaterialType.Steel)
                                            {
                                                RSAWarning = true;
                                            }
                                            break;
                                        case Schema.SectionType.Polygon:
                                            if (secP.MaterialType == Schema.MaterialType.Metal)
                                            {
                                                if (secPTapered) warning = true;
                                                RSAWarning = true;
                                            }
                                            break;
                                        // Universal sets RSAWarning for every material and never
                                        // sets warning.
                                        case Schema.SectionType.Universal:
                                            RSAWarning = true;
                                            break;
                                        default:
                                            break;
                                    }
                                    // Glass or Stone invalidates a section only when no case
                                    // recognised it. No case names either material, so this
                                    // applies to every Glass or Stone parametric section except
                                    // Universal. For example, a Glass I_SECTION is invalid.
                                    if (RSAWarning == false)
                                    {
                                        if (secP.MaterialType == Schema.MaterialType.Glass || secP.MaterialType == Schema.MaterialType.Stone)
                                        {
                                            valid = false;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A section of any other subtype is invalid.
                                valid = false;
                            }
                            // The first two groups exclude each other. An invalid section goes to
                            // the background calculation group. A valid but unrecognised section
                            // goes to sectionsErrors. A valid, recognised section adds nothing
                            // here.
                            if (valid == false)
                            {
                                if (!snapshotSectionsIds.ContainsKey(sec.Id))
                                {
                                    var sections = new List<Schema.Element>();
                                    sections.Add(sec);
                                    snapshotSectionsIds.Add(sec.Id, sections);
                                }

                                snapshotSectionsIds[sec.Id].Add(bar);
                            }
                            else if (RSAWarning == false)
                            {
                                if (!sectionsErrors.ContainsKey(sec.Id))
                                {
                                    var sections = new List<Schema.Element>();
                                    sections.Add(sec);
                                    sectionsErrors.Add(sec.Id, sections);
                                }

                                sectionsErrors[sec.Id].Add(bar);
                            }
                            // The warnings group is tested separately. Only recognised, valid
                            // cases with warning set reach it.
                            if (warning && RSAWarning)
                            {
                                if (!sectionsWarnings.ContainsKey(sec.Id))
                                {
                                    var sections = new List<Schema.Element>();
                                    sections.Add(sec);
                                    sectionsWarnings.Add(sec.Id, sections);
                                }

                                sectionsWarnings[sec.Id].Add(bar);
                            }
                        }
                    }
                    else
                    {
                        withoutSectionBars.Add(bar);
                    }
                }
            }

            // Runs after the bar pass but before the bar messages are posted, so its warning comes
            // before them.
            if (_settings.CheckAreaLoadBoundary)
            {
                CheckAreaLoadBoundary(_model, _observer);
            }

            // Each non-empty bar list produces a single Fatal message.
            if (sectionsWithoutMaterials.Count > 0)
            {
                _observer.Message(new ValidatorMessage
                    (ValidatorMessage.Messages.NoMaterialAssignedForBar,
                    ValidatorMessage.MessageType.Fatal, sectionsWithoutMaterials));
            }
            if (zeroLenBars.Count > 0)
            {
                _observer.Message(new ValidatorMessage(ValidatorMessage.Messages.ZeroLenBar,
                    ValidatorMessage.MessageType.Fatal, zeroLenBars));
            }
            if (withoutSectionBars.Count > 0)
            {
                _observer.Message(new ValidatorMessage(ValidatorMessage.Messages.NoSectionAssignedForBar,
                    ValidatorMessage.MessageType.Fatal, withoutSectionBars));
            }
            // The section dictionaries produce one message per section. ElementAt(i) re-enumerates
            // the dictionary on each call and reaches the i-th group in enumeration order.
            for (int i = 0; i < snapshotSectionsIds.Count; i++)
            {
                _observer.Message(new ValidatorMessage(ValidatorMessage.Messages.UnsupportedBackgroundCalculationSection,
                ValidatorMessage.MessageType.Fatal, snapshotSectionsIds.ElementAt(i).Value));
            }
            for (int i = 0; i < sectionsErrors.Count; i++)
            {
                _observer.Message(new ValidatorMessage(ValidatorMessage.Messages.UnsupportedSection,
                    ValidatorMessage.MessageType.Fatal, sectionsErrors.ElementAt(i).Value));
            }
            // Only this section group is posted as a Warning; the other bar and section results
            // are Fatal.
            for (int i = 0; i < sectionsWarnings.Count; i++)
            {
                _observer.Message(new ValidatorMessage(ValidatorMessage.Messages.UnsupportedSectionFineResults,
                    ValidatorMessage.MessageType.Warning, sectionsWarnings.ElementAt(i).Value));
            }

            // The panel pass mirrors the bar pass. Plain lists hold per-panel problems, and
            // dictionaries keyed by PanelSectionId start with the panel section, followed by its
            // panels.
            var panelsWithInvalidFace = new List<Schema.Element>();
            var panelsWithoutPanelSectionId = new List<Schema.Element>();
            var materialsForPanelWarning = new Dictionary<int, List<Schema.Element>>();
            var materialsForPanelFatal = new Dictionary<int, List<Schema.Element>>();

            foreach (var p in _model.Data.Panels)
            {
                // With CheckAreaPanels set, every face must contain three non-collinear nodes. The
                // first failing face adds the panel, and the break skips that panel's remaining
                // faces, so a panel is listed at most once.
                if (_settings.CheckAreaPanels)
                {
                    foreach (var face in p.Faces)
                    {
                        // Tessellated node ids are read in order, and ids missing from NodesById
                        // are skipped.
                        IEnumerable<int> nodes = face.GetNodesWithTessellation();
                        List<Point3D> nodes2 = new List<Point3D>();
                        Vector3D n = new Vector3D(0, 0, 1);

                        foreach (int nodeId in nodes)
                        {
                            if (_model.Data.NodesById.ContainsKey(nodeId))
                            {
                                Node node = _model.Data.NodesById[nodeId];
                                Point3D p2 = new Point3D(node.X, node.Y, node.Z);
                                // The first two existing nodes form the base pair. Duplicates are
                                // not filtered out, so a repeated first node still fills both
                                // slots.
                                if (nodes2.Count < 2)
                                {
                                    nodes2.Add(p2);
                                }
                                else
                                {
                                    // Normalising both direction vectors makes the cross product
                                    // length the sine of the angle between them, independent of
                                    // edge lengths. For nodes (0,0,0) and (1,0,0), a third node at
                                    // (2,0,0) gives length 0 and is skipped, while (1,1,0) gives
                                    // length 1 and completes the triple.
                                    Vector3D p01 = nodes2[0] - nodes2[1];
                                    Vector3D p12 = p2 - nodes2[1];
                                    p01.Normalize();
                                    p12.Normalize();
                                    vec = Vector3D.CrossProduct(p01, p12);
                                    if (vec.Length > Geometry.Eps)
                                    {
                                        nodes2.Add(p2);
                                        n = Vector3D.CrossProduct(p01, p12);
                                        n.Normalize();
                                        break;
                                    }
                                }
                            }
                        }
                        // Fewer than three points means every remaining node lay on the line
                        // through the first two, or the face had fewer than three known nodes.
                        if (nodes2.Count != 3)
                        {
                            panelsWithInvalidFace.Add(p);
                            break;
                        }
                    }
                }

                // Panels whose StructuralType is None skip both the panel-section check and the
                // material and thickness checks below.
                if (!_model.Data.PanelSectionsById.ContainsKey(p.PanelSectionId))
                {
                    if (p.StructuralType != Schema.PanelStructuralType.None)
                    {
                        panelsWithoutPanelSectionId.Add(p);
                    }
                }
                else
                {
                    if (p.StructuralType != Schema.PanelStructuralType.None)
                    {
                        // A panel whose section exists but names a missing material is grouped
                        // under its PanelSectionId. This group is posted as Fatal below.
                        if (!_model.Data.MaterialsById.ContainsKey(_model.Data.PanelSectionsById[p.PanelSectionId].MaterialId))
                        {
                            if (!materialsForPanelWarning.ContainsKey(p.PanelSectionId))
                            {
                                var panelSections = new List<Schema.Element>();
                                panelSections.Add(_model.Data.PanelSectionsById[p.PanelSectionId]);
                                materialsForPanelWarning.Add(p.PanelSectionId, panelSections);
                            }

                            materialsForPanelWarning[p.PanelSectionId].Add(p);
                        }

                        // A thickness below eps counts as zero, including negative values. This
                        // test is independent of the material test, so one panel can appear in
                        // both groups.
                        if (_model.Data.PanelSectionsById[p.PanelSectionId].Thickness < eps)
                        {
                            if (!materialsForPanelFatal.ContainsKey(p.PanelSectionId))
                            {
                                var panelSections = new List<Schema.Element>();
                                panelSections.Add(_model.Data.PanelSectionsById[p.PanelSectionId]);
                                materialsForPanelFatal.Add(p.PanelSectionId, panelSections);
                            }

                            materialsForPanelFatal[p.PanelSectionId].Add(p);
                        }
                    }
                }
            }
            // An invalid face is reported as a Warning; the other panel results are Fatal.
            if (panelsWithInvalidFace.Count > 0)
            {
                _observer.Message(new ValidatorMessage(ValidatorMessage.Messages.IncorrectPanelArea,
                    ValidatorMessage.MessageType.Warning, panelsWithInvalidFace));
            }
            if (panelsWithoutPanelSectionId.Count > 0)
            {
                _observer.Message(new ValidatorMessage(ValidatorMessage.Messages.NoPanelSectionAssignedForPanel,
                    ValidatorMessage.MessageType.Fatal, panelsWithoutPanelSectionId));
            }
            for (int i = 0; i < materialsForPanelWarning.Count; i++)
            {
                _observer.Message(new ValidatorMessage
                    (ValidatorMessage.Messages.NoMaterialAssignedForPanel,
                    ValidatorMessage.MessageType.Fatal, materialsForPanelWarning.ElementAt(i).Value));
            }
            for (int i = 0; i < materialsForPanelFatal.Count; i++)
            {
                _observer.Message(new ValidatorMessage(ValidatorMessage.Messages.ZeroPanelThickness,
                    ValidatorMessage.MessageType.Fatal, materialsForPanelFatal.ElementAt(i).Value));
            }
            // Each material is checked on its own. Every list starts with the material itself, so
            // Count > 1 means at least one bar or panel uses it. An unused material is never
            // reported.
            foreach (var material in _model.Data.Materials)
            {
                if (MaterialOK(material))
                {
                    // Young's modulus must be positive. With E at 0 or below, the message lists
                    // the material, then all bars, then all panels using it.
                    if (material.E <= 0)
                    {
                        var materialsWrongYingMod = new List<Schema.Element>();
                        materialsWrongYingMod.Add(material);
                        addObjectsWithMater(materialsWrongYingMod, material.Id, _model.Data);
                        if (materialsWrongYingMod.Count > 1)
                        {
                            _observer.Message(new ValidatorMessage(ValidatorMessage.Messages.WrongMaterialYoungModulus,
                            ValidatorMessage.MessageType.Fatal, materialsWrongYingMod));
                        }
                    }
                    // Poisson's ratio must lie strictly between 0 and 0.5: 0.3 passes, while 0,
                    // 0.5 and -0.1 fail. E and NU failures are checked independently, so one
                    // material can produce both messages.
                    if (material.NU <= 0 || material.NU >= 0.5)
                    {
                        var materialsWrongPosCooef = new List<Schema.Element>();
                        materialsWrongPosCooef.Add(material);
                        addObjectsWithMater(materialsWrongPosCooef, material.Id, _model.Data);
                        if (materialsWrongPosCooef.Count > 1)
                        {
                            _observer.Message(new ValidatorMessage(ValidatorMessage.Messages.WrongMaterialPoissonCoefficient,
                            ValidatorMessage.MessageType.Fatal, materialsWrongPosCooef));
                        }
                    }
                }
                else
                {
                    // Glass and Stone materials are never checked for E or NU. Instead, the bars
                    // and the panels using them are reported in two separate messages, each posted
                    // only if non-empty.
                    var materialsIncorrectForBar = new List<Schema.Element>();
                    materialsIncorrectForBar.Add(material);
                    addBarsWithMater(materialsIncorrectForBar, material.Id, _model.Data);
                    if (materialsIncorrectForBar.Count > 1)
                    {
                        _observer.Message(new ValidatorMessage(ValidatorMessage.Messages.IncorrectMaterialAssignedForBar,
                            ValidatorMessage.MessageType.Fatal, materialsIncorrectForBar));
                    }

                    var materialsIncorrectForPanel = new List<Schema.Element>();
                    materialsIncorrectForPanel.Add(material);
                    addPanelsWithMater(materialsIncorrectForPanel, material.Id, _model.Data);
                    if (materialsIncorrectForPanel.Count > 1)
                    {
                        _observer.Message(new ValidatorMessage(ValidatorMessage.Messages.IncorrectMaterialAssignedForPanel,
                            ValidatorMessage.MessageType.Fatal, materialsIncorrectForPanel));
                    }
                }
            }
            // The load checks exclude each other. No load cases is Fatal. Load cases without loads
            // is a Warning. Line loads are inspected only when both exist.
            if (_model.Data.LoadCases.Count <= 0)
            {
                _observer.Message(new ValidatorMessage
                    (ValidatorMessage.Messages.NoLoadCases,
                    ValidatorMessage.MessageType.Fatal, new Schema.Element[0]));
            }
            else if (_model.Data.Loads.Count <= 0)
            {
                _observer.Message(new ValidatorMessage(ValidatorMessage.Messages.NoLoads,
                            ValidatorMessage.MessageType.Warning, new Schema.Element[0]));
            }
            else
            {
                var linearElements = new List<Schema.Element>();
                foreach (var load in _model.Data.Loads)
                {
                    if (load is Schema.LineLoad linear)
                    {
                        bool nonZeroLen = false;
                        // A line load counts as zero length when every consecutive pair of node
                        // ids is equal: [5, 5, 5] is flagged and [5, 6] is not. A load with fewer
                        // than two nodes never sets nonZeroLen and is flagged as well. Only ids
                        // are compared, so distinct nodes at the same position pass.
                        for (int i = 1; i < linear.Nodes.Count; i++)
                        {
                            if (linear.Nodes[i - 1] != linear.Nodes[i])
                            {
                                nonZeroLen = true;
                                break;
                            }
                        }
                        if (!nonZeroLen)
                        {
                            linearElements.Add(load);
                        }
                    }
                }
                if (linearElements.Count > 0)
                {
                    _observer.Message(new ValidatorMessage(ValidatorMessage.Messages.ZeroLenLinearLoad,
                        ValidatorMessage.MessageType.Warning, linearElements));
                }
            }

            // Runs last, so any overlapping-bar message is the final one posted.
            if (_settings.CheckOverlappingBars)
            {
                CheckOverlappingBars(_model, _observer);
            }
        }

        /// <summary>
        /// Appends, in model order, every bar whose MaterialId equals materialId. The list is
        /// changed in place and nothing is removed from it.
        /// </summary>
        private void addBarsWithMater(List<Schema.Element> smxElements, int materialId, Schema.SMXModel model)
        {
            foreach (var bar in model.Bars)
            {
                if (bar.MaterialId == materialId)
                {
                    smxElements.Add(bar);
                }
            }
        }

        /// <summary>
        /// A panel is linked to a material only through its panel section. Panels whose
        /// PanelSectionId is unknown are skipped rather than failing the lookup.
        /// </summary>
        private void addPanelsWithMater(List<Schema.Element> smxElements, int materialId, Schema.SMXModel model)
        {
            foreach (var panel in model.Panels)
            {
                if (model.PanelSectionsById.ContainsKey(panel.PanelSectionId) &&
                    model.PanelSectionsById[panel.PanelSectionId].MaterialId == materialId)
                {
                    smxElements.Add(panel);
                }
            }
        }

        /// <summary>
        /// Bars are appended before panels, so a grouped message lists the material, then its bars,
        /// then its panels.
        /// </summary>
        private void addObjectsWithMater(List<Schema.Element> smxElements, int materialId, Schema.SMXModel model)
        {
            addBarsWithMater(smxElements, materialId, model);
            addPanelsWithMater(smxElements, materialId, model);
        }

        /// <summary>
        /// A material is usable when it exists and is neither Glass nor Stone. A null material
        /// gives false.
        /// </summary>
        private bool MaterialOK(Schema.Material material)
        {
            bool res = false;
            if (material != null && material.MaterialType != Schema.MaterialType.Glass &&
                material.MaterialType != Schema.MaterialType.Stone)
            {
                res = true;
            }
            return res;
        }
        /// <summary>
        /// For each bar, candidate bars come from a bounding box query. Every segment of the bar's
        /// tessellated node chain is then tested against every segment of each candidate. Each pair
        /// is visited from both sides, so both bars of an overlapping pair end up in the result. A
        /// bar overlapping several others is added once for each of them.
        /// </summary>
        private void CheckOverlappingBars(Model model, IObserver observer)
        {
            List<Schema.Element> result = new List<Schema.Element>();

            for (var i = 0; i < model.Data.Bars.Count; i++)
            {
                var intersection = model.Data.GetElementsIntersectBox<Schema.Bar>(model.Data.Bars[i].GetBox3D(model.Data));
                var thisNodes = model.Data.Bars[i].GetAllNodesWithTessallation();
                foreach (var bar in intersection)
                {
                    // Skips the bar itself if the box query returns it.
                    if (model.Data.Bars[i].Id != bar.Id)
                    {
                        var barNodes = bar.GetAllNodesWithTessallation();

                        // A chain of n nodes has n - 1 segments. A bar with two nodes gives one
                        // segment, so each loop runs once.
                        for (var j = 0; j < thisNodes.Count() - 1; j++)
                        {
                            for (var k = 0; k < barNodes.Count() - 1; k++)
                            {
                                if (Geometry.DoSegmentsContainCommonSubsegment(thisNodes.ElementAt(j), thisNodes.ElementAt(j + 1),
                                barNodes.ElementAt(k), barNodes.ElementAt(k + 1), model.Data))
                                {
                                    result.Add(bar);
                                    // Setting j to the count ends the outer segment loop after the
                                    // break ends the inner one. The candidate is therefore added
                                    // at most once for this bar.
                                    j = thisNodes.Count();
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            if (result.Count > 0)
            {
                observer.Message(new ValidatorMessage(ValidatorMessage.Messages.OverlappingBars,
                    ValidatorMessage.MessageType.Fatal, result));
            }
        }

        /// <summary>
        /// Finds parts of the structure that reach no support. Nodes are grouped into components
        /// joined by bars, panel face edges and rigid links. Components containing a support node
        /// are marked supported, and that status then spreads to components touching supported
        /// elements, first by bounding boxes and then by intersection tests. With no supports at
        /// all, one Fatal message is posted; otherwise each remaining unsupported group yields a
        /// Warning. With no nodes, nothing is checked.
        /// </summary>
        private void CheckSupports(Model model, IObserver observer)
        {
            if (model.Data.Nodes.Count > 0)
            {
                bool retVal = false;
                if (model.Data.PointSupports.Count > 0 || model.Data.LineSupports.Count > 0 || model.Data.AreaSupports.Count > 0)
                {
                    int i, j, k;
                    // Node ids map to dense indices 0 to nodesCount - 1 and back, so that arrays
                    // can be indexed by node. For example, ids 10, 42 and 7 in key order become 0,
                    // 1 and 2.
                    int nodesCount = model.Data.NodesById.Keys.Count;
                    int m, n, p, q, s, t;
                    Dictionary<int, int> nodeIndexById = new Dictionary<int, int>();
                    Dictionary<int, int> nodeIndexByIndex = new Dictionary<int, int>();

                    for (i = 0; i < nodesCount; i++)
                    {
                        n = model.Data.NodesById.Keys.ElementAt(i);
                        nodeIndexById.Add(n, i);
                        nodeIndexByIndex.Add(i, n);
                    }

                    // Adjacency lists of node indices. Each link is stored in both directions, and
                    // repeated links are kept, which only adds extra visits.
                    List<int>[] connection = new List<int>[nodesCount];
                    for (i = 0; i < nodesCount; i++)
                        connection[i] = new List<int>();

                    // Each bar adds an edge between consecutive tessellated nodes. Every node id
                    // used must be a key of NodesById, because the dictionary lookup throws
                    // otherwise.
                    for (m = 0; m < model.Data.Bars.Count; m++)
                    {
                        IEnumerable<int> barNodes = model.Data.Bars[m].GetAllNodesWithTessallation();
                        for (i = 0; i < barNodes.Count() - 1; i++)
                        {
                            j = nodeIndexById[barNodes.ElementAt(i)];
                            k = nodeIndexById[barNodes.ElementAt(i + 1)];
                            connection[j].Add(k);
                            connection[k].Add(j);
                        }
                    }

                    for (n = 0; n < model.Data.Panels.Count; n++)
                    {
                        for (p = 0; p < model.Data.Panels[n].Faces.Count; p++)
                        {
                            IEnumerable<int> faceNodes = model.Data.Panels[n].Faces[p].GetNodesWithTessellation();
                            for (i = 0; i < faceNodes.Count(); i++)
                            {
                                j = nodeIndexById[faceNodes.ElementAt(i)];
                                // Face edges close the loop by linking the last node back to the
                                // first. A face 4, 5, 6 therefore gives edges 4-5, 5-6 and 6-4.
                                k = nodeIndexById[faceNodes.ElementAt(((i + 1) < faceNodes.Count()) ? (i + 1) : 0)];
                                connection[j].Add(k);
                                connection[k].Add(j);
                            }
                        }
                    }
                    for (s = 0; s < model.Data.RigidLinks.Count(); s++)
                    {
                        j = nodeIndexById[model.Data.RigidLinks[s].StartNode];
                        k = nodeIndexById[model.Data.RigidLinks[s].EndNode];
                        connection[j].Add(k);
                        connection[k].Add(j);
                    }

                    // nodeIndexes holds each node's component label, -1 while the node is
                    // unvisited. adjacentNodesIndexes is a cursor into the node's adjacency list:
                    // 0 to start, and -1 once no neighbours are left to visit.
                    int[] nodeIndexes = new int[model.Data.Nodes.Count];
                    int[] adjacentNodesIndexes = new int[model.Data.Nodes.Count];

                    for (i = 0; i < nodesCount; i++)
                    {
                        nodeIndexes[i] = -1;
                        adjacentNodesIndexes[i] = ((connection[i].Count > 0) ? 0 : -1);
                    }

                    List<int> queueForSearch = new List<int>();
                    // Breadth-first labelling scans nodes in index order, so each component is
                    // labelled with the index of its lowest node. The queue front visits one
                    // neighbour per iteration by advancing its cursor, and is removed once the
                    // cursor reaches -1. A bar 0-1 plus an isolated node 2 give the labels [0, 0,
                    // 2].
                    for (i = 0; i < nodesCount; i++)
                    {
                        if (nodeIndexes[i] < 0)
                        {
                            queueForSearch.Add(i);
                            nodeIndexes[i] = i;
                            while (queueForSearch.Count > 0)
                            {
                                m = queueForSearch[0];
                                if (adjacentNodesIndexes[m] >= 0)
                                {
                                    t = connection[m][adjacentNodesIndexes[m]];
                                    adjacentNodesIndexes[m] = ((adjacentNodesIndexes[m] < (connection[m].Count - 1)) ? (adjacentNodesIndexes[m] + 1) : (-1));

                                    if (nodeIndexes[t] < 0)
                                    {
                                        nodeIndexes[t] = i;
                                        queueForSearch.Add(t);
                                    }
                                }
                                else
                                {
                                    // Remove deletes the first occurrence of m, which is the front
                                    // entry just read.
                                    queueForSearch.Remove(m);
                                }
                            }
                        }
                    }

                    // From here on, -1 means supported. After labelling, every node has a label of
                    // 0 or more, and each support node clears the label of its whole component. A
                    // component that is already cleared fails the q >= 0 test and is skipped.
                    for (p = 0; p < model.Data.PointSupports.Count; p++)
                    {
                        n = nodeIndexById[model.Data.PointSupports[p].Node];
                        q = nodeIndexes[n];
                        if (q >= 0)
                        {
                            for (i = 0; i < nodesCount; i++)
                            {
                                if (nodeIndexes[i] == q)
                                    nodeIndexes[i] = -1;
                            }
                        }
                    }

                    // Every node of a line support clears its component in the same way.
                    for (m = 0; m < model.Data.LineSupports.Count; m++)
                    {
                        for (p = 0; p < model.Data.LineSupports[m].Nodes.Count; p++)
                        {
                            n = nodeIndexById[model.Data.LineSupports[m].Nodes[p]];
                            q = nodeIndexes[n];
                            if (q >= 0)
                            {
                                for (i = 0; i < nodesCount; i++)
                                {
                                    if (nodeIndexes[i] == q)
                                        nodeIndexes[i] = -1;
                                }
                            }
                        }
                    }
                    // Area supports clear the components of their tessellated contour nodes.
                    for (m = 0; m < model.Data.AreaSupports.Count; m++)
                    {
                        IEnumerable<int> nodes = model.Data.AreaSupports[m].Contour.GetNodesWithTessellation();
                        foreach (int nodeId in nodes)
                        {
                            n = nodeIndexById[nodeId];
                            q = nodeIndexes[n];
                            if (q >= 0)
                            {
                                for (i = 0; i < nodesCount; i++)
                                {
                                    if (nodeIndexes[i] == q)
                                        nodeIndexes[i] = -1;
                                }
                            }
                        }
                    }

                    // Merges components that only touch geometrically, without sharing a node id,
                    // and repeats until a pass changes nothing. For a supported node, nearby bars
                    // and panels clear the components of their unsupported nodes. For an
                    // unsupported node, a nearby element with a supported node clears the node's
                    // own component. The loops stop at Count() - 1, so the last node of each chain
                    // or face is not examined.
                    bool flag;
                    do
                    {
                        flag = false;
                        for (i = 0; i < nodesCount; i++)
                        {
                            // If no node still has a label, the whole structure is supported.
                            // retVal becomes true, and because flag stays false, the loop ends.
                            if (nodeIndexes[i] >= 0) break;
                        }
                        if (i < nodesCount)
                        {
                            for (i = 0; i < nodesCount; i++)
                            {
                                if (nodeIndexes[i] < 0)
                                {
                                    // Elements are found by box intersection with the node's box,
                                    // so this is a proximity test rather than exact contact.
                                    IEnumerable<Schema.Bar> barsIntersection = model.Data.GetElementsIntersectBox<Schema.Bar>(model.Data.NodesById[nodeIndexByIndex[i]].GetBox3D());
                                    foreach (var bar in barsIntersection)
                                    {
                                        IEnumerable<int> barNodesAll = bar.GetAllNodesWithTessallation();
                                        for (q = 0; q < barNodesAll.Count() - 1; q++)
                                        {
                                            j = nodeIndexById[barNodesAll.ElementAt(q)];
                                            if (nodeIndexes[j] >= 0)
                                            {
                                                m = nodeIndexes[j];
                                                for (p = 0; p < nodesCount; p++)
                                                {
                                                    if (nodeIndexes[p] == m)
                                                    {
                                                        nodeIndexes[p] = -1;
                                                        flag = true;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    IEnumerable<Schema.Panel> panelsIntersection = model.Data.GetElementsIntersectBox<Schema.Panel>(model.Data.NodesById[nodeIndexByIndex[i]].GetBox3D());
                                    foreach (var panel in panelsIntersection)
                                    {
                                        for (k = 0; k < panel.Faces.Count(); k++)
                                        {
                                            IEnumerable<int> faceNodes = panel.Faces[k].GetNodesWithTessellation();
                                            for (m = 0; m < faceNodes.Count() - 1; m++)
                                            {
                                                j = nodeIndexById[faceNodes.ElementAt(m)];
                                                if (nodeIndexes[j] >= 0)
                                                {
                                                    q = nodeIndexes[j];
                                                    for (p = 0; p < nodesCount; p++)
                                                    {
                                                        if (nodeIndexes[p] == q)
                                                        {
                                                            nodeIndexes[p] = -1;
                                                            flag = true;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    IEnumerable<Schema.Bar> barsIntersection = model.Data.GetElementsIntersectBox<Schema.Bar>(model.Data.NodesById[nodeIndexByIndex[i]].GetBox3D());
                                    foreach (var bar in barsIntersection)
                                    {
                                        IEnumerable<int> barNodesAll = bar.GetAllNodesWithTessallation();
                                        for (q = 0; q < barNodesAll.Count() - 1; q++)
                                        {
                                            j = nodeIndexById[barNodesAll.ElementAt(q)];
                                            if (nodeIndexes[j] < 0)
                                            {
                                                // m is the unsupported node's own label, so the
                                                // whole component of node i is cleared.
                                                m = nodeIndexes[i];
                                                for (p = 0; p < nodesCount; p++)
                                                {
                                                    if (nodeIndexes[p] == m)
                                                    {
                                                        nodeIndexes[p] = -1;
                                                        flag = true;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    IEnumerable<Schema.Panel> panelsIntersection = model.Data.GetElementsIntersectBox<Schema.Panel>(model.Data.NodesById[nodeIndexByIndex[i]].GetBox3D());
                                    foreach (var panel in panelsIntersection)
                                    {
                                        for (k = 0; k < panel.Faces.Count(); k++)
                                        {
                                            IEnumerable<int> faceNodes = panel.Faces[k].GetNodesWithTessellation();
                                            for (m = 0; m < faceNodes.Count() - 1; m++)
                                            {
                                                j = nodeIndexById[faceNodes.ElementAt(m)];
                                                if (nodeIndexes[j] < 0)
                                                {
                                                    q = nodeIndexes[i];
                                                    for (p = 0; p < nodesCount; p++)
                                                    {
                                                        if (nodeIndexes[p] == q)
                                                        {
                                                            nodeIndexes[p] = -1;
                                                            flag = true;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            retVal = true;
                        }
                    } while (flag);

                    // Reached only when some nodes stayed unsupported. Bars and panel faces are
                    // now sorted per element. Those with at least one supported node go to the
                    // search lists, and those whose nodes are all unsupported go to the find
                    // lists.
                    if (!retVal)
                    {
                        List<int> barsToSearch = new List<int>();
                        List<int> barsToFind = new List<int>();

                        // Each face entry stores the panel id, the face index and the id of the
                        // face's first node. That node later selects the face's group.
                        List<FaceInfo> panelsToSearch = new List<FaceInfo>();
                        List<FaceInfo> panelsToFind = new List<FaceInfo>();

                        for (m = 0; m < model.Data.Bars.Count; m++)
                        {
                            bool notFind = false;
                            IEnumerable<int> barNodes = model.Data.Bars[m].GetAllNodesWithTessallation();
                            for (n = 0; n < barNodes.Count(); n++)
                            {
                                if (nodeIndexes[nodeIndexById[barNodes.ElementAt(n)]] < 0)
                                {
                                    notFind = true;
                                    break;
                                }
                            }
                            if (notFind)
                                barsToSearch.Add(model.Data.Bars[m].Id);
                            else
                                barsToFind.Add(model.Data.Bars[m].Id);
                        }
                        for (p = 0; p < model.Data.Panels.Count; p++)
                        {
                            for (q = 0; q < model.Data.Panels[p].Faces.Count; q++)
                            {
                                int node = -1;
                                bool notFind = false;
                                IEnumerable<int> faceNodes = model.Data.Panels[p].Faces[q].GetNodesWithTessellation();
                                for (i = 0; i < faceNodes.Count(); i++)
                                {
                                    if (node == -1)
                                    {
                                        // node keeps the first node id even when the loop breaks
                                        // on that same node.
                                        node = faceNodes.ElementAt(i);
                                    }
                                    if (nodeIndexes[nodeIndexById[faceNodes.ElementAt(i)]] < 0)
                                    {
                                        notFind = true;
                                        break;
                                    }
                                }
                                if (notFind)
                                    panelsToSearch.Add(new FaceInfo(model.Data.Panels[p].Id, q, node));
                                else
                                    panelsToFind.Add(new FaceInfo(model.Data.Panels[p].Id, q, node));
                            }
                        }

                        flag = true;

                        // Supported status now spreads element by element. An unsupported bar or
                        // face moves to a search list when it intersects a supported one, in four
                        // passes: bar-bar, panel-panel, bar-panel and panel-bar. Elements moved in
                        // one pass already count as supported in the following passes. The loop
                        // repeats while a pass moved something and unsupported elements remain.
                        while (flag && (barsToFind.Count() > 0 || panelsToFind.Count() > 0))
                        {
                            flag = false;
                            for (m = 0; m < barsToFind.Count(); m++)
                            {
                                IEnumerable<int> nodes = model.Data.BarsById[barsToFind[m]].GetAllNodesWithTessallation();
                                IEnumerable<Schema.Bar> barsIntersection = model.Data.GetElementsIntersectBox<Schema.Bar>(model.Data.BarsById[barsToFind[m]].GetBox3D(model.Data));
                                foreach (Schema.Bar bar in barsIntersection)
                                {
                                    if (barsToSearch.Contains(bar.Id))
                                    {
                                        var intersectionPoints = Geometry.GetIntersectionsWithContour3D(nodes, bar.GetAllNodesWithTessallation(), false, false, model.Data);

                                        if (intersectionPoints.Count > 0)
                                        {
                                            // After RemoveAt, m-- keeps the next element at the
                                            // same index. The break stops checking further
                                            // candidates for the bar just moved.
                                            barsToSearch.Add(barsToFind[m]);
                                            barsToFind.RemoveAt(m);
                                            m--;
                                            flag = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            for (m = 0; m < panelsToFind.Count; m++)
                            {
                                // GetPanelGeometry caches its result, so the repeated passes reuse
                                // one PanelGeometry per panel.
                                PanelGeometry panelThis = GetPanelGeometry(model.Data.PanelsById[panelsToFind[m].panel], model.Data);
                                IEnumerable<Schema.Panel> panelsIntersection = model.Data.GetElementsIntersectBox<Schema.Panel>(model.Data.PanelsById[panelsToFind[m].panel].GetBox3D(model.Data));
                                foreach (Schema.Panel panel in panelsIntersection)
                                {
                                    FaceInfo curFaceInfo = new FaceInfo(panel.Id);
                                    // Panels are matched by id alone, so any supported face of a
                                    // panel counts. The test below uses the whole panel geometry
                                    // rather than the single face.
                                    if (panelsToSearch.Exists(f => f.panel == curFaceInfo.panel))
                                    {
                                        PanelGeometry curPanelGeometry = GetPanelGeometry(model.Data.PanelsById[curFaceInfo.panel], model.Data);
                                        var intersectionPoints = panelThis.GetIntersectionWithPanel(curPanelGeometry);

                                        if (intersectionPoints.Count > 0)
                                        {
                                            panelsToSearch.Add(panelsToFind[m]);
                                            panelsToFind.RemoveAt(m);
                                            m--;
                                            flag = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            for (m = 0; m < barsToFind.Count; m++)
                            {
                                // The bar's nodes are turned into a coordinate array so they can
                                // be tested against the panel's external edge.
                                double[] nodesDouble = Geometry.GetDoubleArray(model.Data.BarsById[barsToFind[m]].GetAllNodesWithTessallation().ToList(), model.Data);
                                IEnumerable<Schema.Panel> panelsIntersection = model.Data.GetElementsIntersectBox<Schema.Panel>(model.Data.BarsById[barsToFind[m]].GetBox3D(model.Data));
                                foreach (Schema.Panel panel in panelsIntersection)
                                {
                                    FaceInfo curFaceInfo = new FaceInfo(panel.Id);
                                    if (panelsToSearch.Exists(f => f.panel == curFaceInfo.panel))
                                    {
                                        PanelGeometry curPanelGeometry = GetPanelGeometry(model.Data.PanelsById[curFaceInfo.panel], model.Data);
                                        if (curPanelGeometry.GetIntersectionWithExternalEdge(nodesDouble).Count > 0)
                                        {
                                            barsToSearch.Add(barsToFind[m]);
                                            barsToFind.RemoveAt(m);
                                            m--;
                                            flag = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            for (m = 0; m < panelsToFind.Count; m++)
                            {
                                PanelGeometry panelThis = GetPanelGeometry(model.Data.PanelsById[panelsToFind[m].panel], model.Data);
                                IEnumerable<Schema.Bar> barsIntersection = model.Data.GetElementsIntersectBox<Schema.Bar>(model.Data.PanelsById[panelsToFind[m].panel].GetBox3D(model.Data));
                                foreach (Schema.Bar bar in barsIntersection)
                                {
                                    if (barsToSearch.Contains(bar.Id))
                                    {
                                        double[] nodesDouble = Geometry.GetDoubleArray(bar.GetAllNodesWithTessallation().ToList(), model.Data);

                                        if (panelThis.GetIntersectionWithExternalEdge(nodesDouble).Count > 0)
                                        {
                                            panelsToSearch.Add(panelsToFind[m]);
                                            panelsToFind.RemoveAt(m);
                                            m--;
                                            flag = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // If every element became supported, no message is posted.
                        if (barsToFind.Count() == 0 && panelsToFind.Count() == 0)
                        {
                            return;
                        }

                        // The remaining unsupported bars and faces are grouped by the component
                        // label of their start node or stored first node. Each element is removed
                        // once assigned, so it joins at most one group, and one Warning is posted
                        // per group.
                        Dictionary<int, List<Schema.Element>> unsupportedParts = new Dictionary<int, List<Schema.Element>>();

                        for (i = 0; i < nodesCount; i++)
                        {
                            if (nodeIndexes[i] >= 0)
                            {
                                int node = nodeIndexByIndex[i];
                                List<Schema.Element> smxElements = null;

                                for (m = 0; m < barsToFind.Count; m++)
                                {
                                    // Only StartNode is compared, so a bar joins the group of its
                                    // start node's component.
                                    if (model.Data.BarsById[barsToFind[m]].StartNode == node)
                                    {
                                        if (smxElements == null)
                                        {
                                            if (!unsupportedParts.ContainsKey(nodeIndexes[i]))
                                            {
                                                unsupportedParts.Add(nodeIndexes[i], new List<Schema.Element>());
                                            }
                                            smxElements = unsupportedParts[nodeIndexes[i]];
                                        }

                                        smxElements.Add(model.Data.BarsById[barsToFind[m]]);
                                        barsToFind.RemoveAt(m);
                                        m--;
                                    }
                                }
                                for (p = 0; p < panelsToFind.Count; p++)
                                {
                                    if (panelsToFind[p].node == node)
                                    {
                                        if (smxElements == null)
                                        {
                                            if (!unsupportedParts.ContainsKey(nodeIndexes[i]))
                                            {
                                                unsupportedParts.Add(nodeIndexes[i], new List<Schema.Element>());
                                            }
                                            smxElements = unsupportedParts[nodeIndexes[i]];
                                        }
                                        smxElements.Add(model.Data.PanelsById[panelsToFind[p].panel]);
                                        panelsToFind.RemoveAt(p);
                                        p--;
                                    }
                                }
                            }
                        }
                        for (int h = 0; h < unsupportedParts.Count; h++)
                        {
                            observer.Message(new ValidatorMessage(ValidatorMessage.Messages.UnsupportedPartOfStructure,
                                ValidatorMessage.MessageType.Warning, unsupportedParts.ElementAt(h).Value));
                        }
                    }
                }
                else
                {
                    // No point, line or area support exists at all. One Fatal message with no
                    // elements is posted, and no component analysis runs.
                    observer.Message(new ValidatorMessage(ValidatorMessage.Messages.UnsupportedStructure,
                        ValidatorMessage.MessageType.Fatal, new Schema.Element[0]));
                }
            }
        }

        /// <summary>
        /// Area loads whose HostId names no panel must have a contour with three non-collinear
        /// nodes, found with the same normalised cross product test used for panel faces. Loads
        /// hosted on a panel are not checked. Each failing load is collected, and one Warning lists
        /// them all.
        /// </summary>
        private void CheckAreaLoadBoundary(Model model, IObserver observer)
        {
            Schema.SMXModel smx = model.Data;
            List<Schema.Element> areasIncorrectHost = new List<Schema.Element>();
            foreach (Schema.Load load in smx.Loads)
            {
                if (load is Schema.AreaLoad)
                {
                    Schema.AreaLoad areaLoad = load as Schema.AreaLoad;
                    Schema.Panel panel = null;
                    if (!smx.PanelsById.TryGetValue(areaLoad.HostId, out panel))
                    {
                        // Select is lazy, so node ids are converted to coordinates only until the
                        // loop below breaks.
                        IEnumerable<Point3D> nodes2 = areaLoad.Contour.GetNodesWithTessellation().Select((int n) => { return Geometry.GetCooridinates(n, smx); });
                        List<Point3D> nodes3 = new List<Point3D>();
                        Vector3D normal = new Vector3D(0, 0, 1);

                        foreach (Point3D p2 in nodes2)
                        {
                            if (nodes3.Count < 2)
                            {
                                nodes3.Add(p2);
                            }
                            else
                            {
                                Vector3D p01 = nodes3[0] - nodes3[1];
                                Vector3D p12 = p2 - nodes3[1];
                                p01.Normalize();
                                p12.Normalize();
                                if (Vector3D.CrossProduct(p01, p12).Length > Geometry.Eps)
                                {
                                    nodes3.Add(p2);
                                    normal = Vector3D.CrossProduct(p01, p12);
                                    normal.Normalize();
                                    break;
                                }
                            }
                        }
                        // A contour with fewer than three nodes fails here as well.
                        if (nodes3.Count != 3)
                        {
                            areasIncorrectHost.Add(load);
                        }
                    }
                }
            }
            if (areasIncorrectHost.Count > 0)
            {
                _observer.Message(new ValidatorMessage(ValidatorMessage.Messages.IncorrectAreaLoadBoundary,
                        ValidatorMessage.MessageType.Warning, areasIncorrectHost));
            }
        }

        /// <summary>
        /// Returns the cached geometry for the panel id, or builds, stores and returns a new one.
        /// Entries are never removed here, so each panel's geometry is built at most once per
        /// Validator instance.
        /// </summary>
        private PanelGeometry GetPanelGeometry(Schema.Panel panel, Schema.SMXModel smx)
        {
            if (_Panels == null)
            {
                _Panels = new Dictionary<int, PanelGeometry>();
            }
            else
            {
                if (_Panels.ContainsKey(panel.Id))
                {
                    return _Panels[panel.Id];
                }
            }
            PanelGeometry newPanelGeometry = new PanelGeometry(panel, smx);
            _Panels.Add(panel.Id, newPanelGeometry);
            return newPanelGeometry;
        }

        /// <summary>
        /// Identifies one panel face by panel id and face index, plus a node id used for grouping,
        /// with -1 marking a field that was not given. Ordering compares panel first, then face,
        /// and ignores node.
        /// </summary>
        private class FaceInfo : IComparable<FaceInfo>
        {
            public int panel;
            public int face;
            public int node;

            public FaceInfo()
            {
                panel = face = node = -1;
            }
            /// <summary>
            /// Used by the support check to compare by panel id alone.
            /// </summary>
            public FaceInfo(int _panel)
            {
                panel = _panel;
                node = face = -1;
            }
            public FaceInfo(int _panel, int _node)
            {
                panel = _panel;
                node = _node;
                face = -1;
            }
            public FaceInfo(int _panel, int _face, int _node)
            {
                panel = _panel;
                face = _face;
                node = _node;
            }
            public FaceInfo(FaceInfo f)
            {
                panel = f.panel;
                face = f.face;
                node = f.node;
            }

            /// <summary>
            /// The panel id decides first, and equal panels fall back to the face index. For
            /// example, (3, 1) &lt; (3, 2) and (2, 5) &lt; (3, 0).
            /// </summary>
            public static bool operator <(FaceInfo fi1, FaceInfo fi2)
            {
                if (fi1.panel == fi2.panel)
                    return fi1.face < fi2.face;
                return fi1.panel < fi2.panel;
            }
            public static bool operator >(FaceInfo fi1, FaceInfo fi2)
            {
                return fi2 < fi1;
            }
            /// <summary>
            /// Returns 0 when panel and face both match, even if node differs, so a sort treats
            /// such entries as equal.
            /// </summary>
            public int CompareTo(FaceInfo other)
            {
                if (this < other)
                    return -1;
                else if (other < this)
                    return 1;
                return 0;
            }
        }
    }
}

/*
 * Static helpers that move a StructureAnalysisModel between its indexed lists, Rhino document
 * objects, and text for the clipboard or a command script. Model entities are linked to Rhino
 * objects by the user string stored under StructureAnalysisModel.ElementKey. Each entity is also
 * linked by a Guid that is looked up again with doc.Objects.Find. Reading helpers rebuild a fresh
 * model by parsing those strings. Writing helpers walk the node, bar and section lists by index,
 * mostly from 1 to Last, and build text line by line. The geometry helpers produce axis markers
 * and beam breps or block instances from section data and curves.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using ZenviNia;
using ZenviNia.Structure;
using ZenviNia.Structure.ROBOT;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Props;
using ZenviNia.Structure.StructLists;
using ZenviNia.Ifc;
using ZenviNia.GGRhino;
using Rhino.Commands;
using Rhino;
using Rhino.Input.Custom;
using Rhino.Input;
using Rhino.Geometry;
using Rhino.DocObjects;

using static ZenviNia.GGRhino.GGRhino;
using static ZenviNia.ggBasic;

internal static class StructureModelUtils
{
    /// <summary>
    /// Builds the full script text. It has a header, one line per node, one line per bar, then a
    /// profile-assignment block that groups bar IDs by section and material, and finally the
    /// model's report footer.
    /// </summary>
    internal static string BuildRobotText(StructureAnalysisModel sm)
    {
        string strData = StructureAnalysisModel.ElementKey;
        List<ROBOTNode> nodeList = new List<ROBOTNode>();
        List<RobotElement> elemList = new List<RobotElement>();
        List<SurfaceElement> relList = new List<SurfaceElement>();

        int lastNode = sm.Data.RobotNodes.Last;
        int i = 0;
        // When Last is 0 or less, no nodes are collected. Node collection starts at index 0, while
        // bars and surfaces start at 1.
        if (lastNode > 0)
        {
            for (i = 0; i <= lastNode; i++)
            {
                ROBOTNode nod = sm.Data.RobotNodes[i];
                if (nod != null)
                    nodeList.Add(nod);
            }
        }
        int lastElem = sm.Data.Bars.Last;
        if (lastElem > 0)
        {
            for (i = 1; i <= lastElem; i++)
            {
                RobotElement elem = sm.Data.Bars[i];
                if (elem != null)
                    elemList.Add(elem);
            }
        }
        int lastRelease = sm.Data.Surfaces.Last;
        if (lastRelease > 0)
        {
            for (i = 1; i <= lastRelease; i++)
            {
                SurfaceElement rel = sm.Data.Surfaces[i];
                if (rel != null)
                    relList.Add(rel);
            }
        }
        int numSections = sm.Data.Sections.Last;
        // Both arrays are sized Last + 1 so that a PropID can index them directly. Only slots
        // 1..numSections are created, so slot 0 stays null.
        List<string>[] typesStr = new List<string>[numSections + 1];
        List<int>[] typesInt = new List<int>[numSections + 1];
        for (i = 1; i <= numSections; i++)
        {
            typesStr[i] = new List<string>();
            typesInt[i] = new List<int>();
        }
        // Write Structure
        string sData = "";
        sData += sm.GetSecondaryCategory() + str("");
        // This assignment replaces the ElementKey value given to strData at its declaration. The
        // header is the secondary category followed by the node count and the bar count.
        strData = sData + str("VERSION=") + nodeList.Count + str("") + str("NUM.BARS=") + elemList.Count + str("");
        // Write Nodes
        if (nodeList.Count > 0)
        {
            strData += str("") + ROBOTNode.DefaultDescription + str("");
            for (int j = 0; j < nodeList.Count; j++)
            {
                ROBOTNode nod = nodeList[j];
                strData += nod.ToString() + str("");
            }
        }
        // Write Elemt
        if (elemList.Count > 0)
        {
            strData += str("") + RobotBar.DefaultBarLabel + str("");
            for (int j = 0; j < elemList.Count; j++)
            {
                RobotElement elem = elemList[j];

                // elem.PropID indexes typesInt and typesStr directly, so it must lie in 1..Sections.Last
                // or the lookup fails or hits the unfilled slot 0.
                List<int> el = typesInt[elem.PropID];
                bool bFound = false;
                int k = 0;
                // Groups are keyed first by PropID and then by dst. For example, suppose bars 4
                // and 7 have PropID 2 and dst 5, and bar 9 has PropID 2 and dst 6. Then
                // typesInt[2] becomes [5, 6] and typesStr[2] becomes ["4"+cm+"7"+cm, "9"+cm].
                if (el.Count == 0)
                {
                    typesStr[elem.PropID].Add("");
                    el.Add(elem.dst);
                }
                else
                {
                    // After a hit, k stays on the matching slot. Without a hit the loop leaves k
                    // equal to el.Count, and below it is set to the newly added slot.
                    for (k = 0; k < el.Count; k++)
                    {
                        if (el[k] == elem.dst)
                        {
                            bFound = true;
                            break;
                        }
                    }
                    if (!bFound)
                    {
                        el.Add(elem.dst);
                        typesStr[elem.PropID].Add("");
                        k = el.Count - 1;
                    }
                }
                List<string> l = typesStr[elem.PropID];
                l[k] += elem.ID.ToString() + cm;

                strData += elem.ToRobot() + str("");
            }
        }

        // The profile block follows the bar lines. Groups come out in section order, and within a
        // section in the order their dst value was first met.
        strData += str(@"CASE BAR SEL="""") ");
        for (int j = 1; j <= numSections; j++)
        {
            List<string> l = typesStr[j];
            for (int k = 0; k < l.Count; k++)
            {
                // Each group becomes one profile line. typesInt[j][k] is the dst value of that
                // group, used as an index into Materials.
                strData += str("BPRO LIBR CENT TPL NAME=") + sm.Data.Materials[typesInt[j][k]].Name + str(" AXIS=X,Y IDX=");
                strData += l[k] + str("");
            }
        }
        strData += sm.GetReportFooter();
        return strData;
    }

    /// <summary>
    /// Removes every object on the layer that carries an ElementKey user string, then recurses into
    /// each child layer so the whole layer tree is cleared. Objects without the key are left alone.
    /// The return value is false in every case.
    /// </summary>
    internal static bool DeleteLayerObjects(StructureAnalysisModel sm, Layer lay, RhinoDoc doc)
    {
        RhinoObject[] ros = doc.Objects.FindByLayer(lay);
        foreach (RhinoObject ro in ros)
        {
            string strGG = ro.Attributes.GetUserString(StructureAnalysisModel.ElementKey);
            if (!string.IsNullOrEmpty(strGG))
                doc.Objects.Delete(ro.Id, true);
        }
        Layer[] sublayers = lay.GetChildren();
        foreach (Layer layer in sublayers)
            DeleteLayerObjects(sm, layer, doc);
        return false;
    }

    /// <summary>
    /// Returns an array indexed like RobotNodes, in which each non-null entry holds a node's ID,
    /// point and Guid. Its cqr field counts how many bar-end references point at that node.
    /// </summary>
    internal static AnalysisNode[] CountNodeUsage(StructureAnalysisModel sm)
    {
        int lastNode = sm.Data.RobotNodes.Last;
        AnalysisNode[] nodes = new AnalysisNode[lastNode + 1];
        for (int i = 0; i <= lastNode; i++)
        {
            ROBOTNode nod = sm.Data.RobotNodes[i];
            if (nod != null)
            {
                nodes[i] = new AnalysisNode(nod.ID, nod.ModelPoint);
                nodes[i].Guid = nod.Guid;
            }
        }
        int lastBar = sm.Data.Bars.Last;
        for (int i = 0; i <= lastBar; i++)
        {
            StructElem bar = sm.Data.Bars[i];
            if (bar == null)
                continue;
            // Every index in NodeIndices is counted, so a node shared by three bar ends gets cqr 3.
            for (int j = 0; j <= bar.NodeIndices.GetUpperBound(0); j++)
            {
                int ind = bar.NodeIndices[j];
                // Indexes past the node list, and indexes whose slot holds no node, are reported
                // through printMessage and not counted. The bar's other ends are still processed.
                if (ind > lastNode)
                    printMessage(StructResultText(33) + ind.ToString() + StructResultText(34) + bar.ID.ToString() + StructResultText(35));
                else
                {
                    AnalysisNode nod = nodes[ind];
                    if (nod == null)
                        printMessage(StructResultText(33) + ind.ToString() + StructResultText(34) + bar.ID.ToString() + StructResultText(35));
                    else
                        nod.cqr++;
                }
            }
        }
        return nodes;
    }

    /// <summary>
    /// Builds a new model that holds every node and bar for which crx() is true. It also holds any
    /// node referenced by a kept bar, even if that node's own crx() is false.
    /// </summary>
    internal static StructureAnalysisModel CloneConnectedModel(StructureAnalysisModel sm)
    {
        StructureAnalysisModel smNew = new StructureAnalysisModel();
        int lastNode = sm.Data.RobotNodes.Last;
        // The lists are sized to the source's Last so the node indexes in NodeIndices can be looked up
        // directly in the new model.
        smNew.Data.RobotNodes.resize(lastNode);
        for (int i = 0; i <= lastNode; i++)
        {
            ROBOTNode nod = sm.Data.RobotNodes[i];
            if ((nod != null) && (nod.crx()))
                smNew.Data.AddRobotNode(nod);
        }
        int lastBar = sm.Data.Bars.Last;
        smNew.Data.Bars.resize(lastBar);
        for (int i = 0; i <= lastBar; i++)
        {
            RobotBar bar = sm.Data.Bars[i];
            if ((bar != null) && (bar.crx()))
            {
                smNew.Data.AddBar(bar);
                int numNodes = bar.NodeIndices.GetUpperBound(0);
                for (int j = 0; j <= numNodes; j++)
                {
                    int ind = bar.NodeIndices[j];
                    // The null check keeps a node that was already added, either in the first loop
                    // or by an earlier bar, from being added twice.
                    if (smNew.Data.RobotNodes[ind] == null)
                        smNew.Data.AddRobotNode(sm.Data.RobotNodes[ind]);
                }
            }
        }
        return smNew;
    }

    /// <summary>
    /// Rebuilds a model from Rhino objects by parsing their ElementKey strings against sm. It
    /// returns null only when the user cancels the curve selection.
    /// </summary>
    internal static StructureAnalysisModel ReadModelFromObjects(StructureAnalysisModel sm, string msg, bool bselObjects, RhinoDoc rhinoDoc)
    {
        StructureAnalysisModel newModel = new StructureAnalysisModel(0.0001);
        string str = "";
        // In selection mode only curves are offered. Nodes are created from the curve ends,
        // because point objects are not part of the selection.
        if (bselObjects)
        {
            GetObject getRobot = new GetObject();
            getRobot.SetCommandPrompt(msg);
            getRobot.GeometryFilter = ObjectType.Curve;
            getRobot.Get();
            if (getRobot.CommandResult() != Result.Success)
                return null;
            for (int i = 0; i < getRobot.ObjectCount; i++)
            {
                RhinoObject ro = getRobot.Object(i).Object();
                Rhino.DocObjects.ObjectAttributes ats = ro.Attributes;
                str = ats.GetUserString(StructureAnalysisModel.ElementKey);

                if (!string.IsNullOrEmpty(str))
                {
                    RobotElement elem = RobotElement.Parse(str, sm);
                    if (elem != null)
                    {
                        if (elem.IsCurve())
                        {
                            RobotBar bElem = (RobotBar)elem;
                            bElem.Guid = ro.Id;
                            newModel.Data.AddBar(bElem);
                            Curve c = ro.Geometry as Curve;

                            // Only the first two entries of NodeIndices are used, as the start and
                            // end node. A node already in the new model is not replaced, so the
                            // first bar that reaches a node fixes its position.
                            int nodeId = bElem.NodeIndices[0];
                            if (newModel.Data.RobotNodes[nodeId] == null)
                            {
                                // The start point is scaled by mScaleFromCAD, as in the other
                                // branch, so both branches give nodes in the same units.
                                Point3d pt = c.PointAtStart * mScaleFromCAD;
                                ROBOTNode node = new ROBOTNode(nodeId, pt);
                                newModel.Data.AddRobotNode(node);
                            }
                            nodeId = bElem.NodeIndices[1];
                            if (newModel.Data.RobotNodes[nodeId] == null)
                            {
                                Point3d pt = c.PointAtEnd * mScaleFromCAD;
                                ROBOTNode node = new ROBOTNode(nodeId, pt);
                                newModel.Data.AddRobotNode(node);
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // In document mode every object except grips, lights and phantoms is enumerated, and
            // hidden objects are then skipped.
            ObjectEnumeratorSettings settings = new ObjectEnumeratorSettings();
            settings.IncludeGrips = false;
            settings.IncludeLights = false;
            settings.IncludePhantoms = false;
            foreach (RhinoObject rhObj in rhinoDoc.Objects.GetObjectList(settings))
            {
                if (!rhObj.IsHidden)
                {
                    str = rhObj.Attributes.GetUserString(StructureAnalysisModel.ElementKey);
                    if (!string.IsNullOrEmpty(str))
                    {
                        // The same string is tried both as a node and as a bar, and each parse
                        // that succeeds adds its entity. A node keeps its parsed ModelPoint unless
                        // the object is a Rhino point, in which case the point's scaled location
                        // is used.
                        ROBOTNode node = ROBOTNode.Parse(sm, str);
                        if (node != null)
                        {
                            if (rhObj.Geometry is Rhino.Geometry.Point point)
                                node.ModelPoint = point.Location * mScaleFromCAD;
                            newModel.Data.AddRobotNode(node);
                        }
                        RobotBar bElem = RobotElement.Parse(str, sm);
                        if (bElem != null)
                        {
                            bElem.Guid = rhObj.Id;
                            newModel.Data.AddBar(bElem);
                        }
                    }
                }
            }
        }
        return newModel;
    }

    /// <summary>
    /// Lets the user choose between exporting selected point objects and exporting every visible
    /// node. It then copies the node lines plus the report footer to the clipboard and returns the
    /// Rhino Result as an int.
    /// </summary>
    internal static int CopyModelToClipboard(StructureAnalysisModel sm, RhinoDoc rhinoDoc)
    {
        GetOption subOption = new GetOption();
        subOption.SetCommandPrompt("Add ids to selected items");
        bool bSelectObjects = false;
        OptionToggle selectObjectToggle = new OptionToggle(bSelectObjects, "No", "Yes");
        int selectObjectToggleIndex = subOption.AddOptionToggle("SelectObjects", ref selectObjectToggle);
        subOption.AcceptNothing(true);
        GetResult getResult = subOption.Get();
        // Picking the toggle makes Get return Option, so the loop asks again until the user
        // accepts or cancels. After that the toggle's final value decides the mode.
        while (getResult == GetResult.Option)
            getResult = subOption.Get();
        bSelectObjects = selectObjectToggle.CurrentValue;
        Result cmdResult = subOption.CommandResult();
        if (cmdResult != Result.Success)
            return (int)cmdResult;
        string strResult = sm.GetSecondaryCategory();
        int maxNumId = 1;
        CultureInfo ci = new CultureInfo("en-us");
        if (bSelectObjects)
        {
            GetObject getPoints = new GetObject();
            getPoints.SetCommandPrompt("Select points to export");
            getPoints.GeometryFilter = ObjectType.Point;
            // GetMultiple(1, 0) requires at least one point and sets no upper limit. Points
            // without an ElementKey string, or whose string does not parse as a node, are skipped.
            getPoints.GetMultiple(1, 0);
            cmdResult = getPoints.CommandResult();
            if (cmdResult != Result.Success)
                return (int)cmdResult;
            int count = getPoints.ObjectCount;
            string str = "";
            for (int i = 0; i < count; i++)
            {
                RhinoObject ro = getPoints.Object(i).Object();
                str = ro.Attributes.GetUserString(StructureAnalysisModel.ElementKey);
                if (!string.IsNullOrEmpty(str))
                {
                    ROBOTNode nod = ROBOTNode.Parse(sm, str);
                    if (nod != null)
                    {
                        if (nod.ID > maxNumId)
                            maxNumId = nod.ID;
                        if (ro.Geometry is Rhino.Geometry.Point pt)
                        {
                            Point3d pt3d = pt.Location;
                            // The point location is brought back into model units with
                            // mXformFromCAD before it replaces the node's ModelPoint.
                            pt3d.Transform(GGRhino.mXformFromCAD);
                            nod.ModelPoint = pt3d;
                            // ggBasic.ni holds the current culture's number format only while text
                            // is produced, and is set back to an en-US clone right after. Any
                            // formatting that reads ggBasic.ni during these calls therefore
                            // follows the current culture.
                            ggBasic.ni = NumberFormatInfo.CurrentInfo;
                            strResult += nod.ToString() + ";\n";
                            ggBasic.ni = (NumberFormatInfo)ci.NumberFormat.Clone();
                        }
                    }
                }
            }
            printMessage(StructureAnalysisModel.ElementKey + StructResultText(32));
        }
        else
        {
            // Here the nodes come from sm itself, so updating ModelPoint below writes the Rhino
            // point positions back into sm. A node whose Guid no longer finds an object is neither
            // updated nor written out.
            maxNumId = sm.Data.RobotNodes.Last;
            ggBasic.ni = NumberFormatInfo.CurrentInfo;
            for (int i = 1; i <= maxNumId; i++)
            {
                ROBOTNode nod = sm.Data.RobotNodes[i];
                if (nod != null)
                {
                    RhinoObject ro = rhinoDoc.Objects.Find(nod.Guid);
                    if (ro != null)
                    {
                        if (ro.Geometry is Rhino.Geometry.Point point)
                        { 
                            Point3d pt3d = point.Location;
                            pt3d.Transform(GGRhino.mXformFromCAD);
                            nod.ModelPoint = pt3d;
                        }
                        // A hidden node still gets its position refreshed above, but its line is
                        // left out of the clipboard text.
                        if (!ro.IsHidden)
                            strResult += nod.ToString() + ";\n";
                    }
                }
            }
            ggBasic.ni = (NumberFormatInfo)ci.NumberFormat.Clone();
            RhinoApp.Write(StructResultText(31) + StructureAnalysisModel.ElementKey + StructResultText(32));
        }
        ggBasic.ni = NumberFormatInfo.CurrentInfo;
        strResult += sm.GetReportFooter();
        ggBasic.ni = (NumberFormatInfo)ci.NumberFormat.Clone();
        Clipboard.SetText(strResult);
        return (int)Result.Success;
    }

    /// <summary>
    /// Collects the node and bar IDs of the selected objects. It then writes one NODE LIST line and
    /// one BAR LIST line, each giving the count, the first and last ID, and the ID list passed
    /// through StructList.dre. The text is copied to the clipboard and printed.
    /// </summary>
    internal static Result ReportSectionUsage(StructureAnalysisModel sm)
    {
        int nodeLast = sm.Data.RobotNodes.Last;
        int barLast = sm.Data.Bars.Last;
        // The flag arrays are indexed by ID and start at the current list sizes.
        StructList.SectionFlag[] nodeIds = new StructList.SectionFlag[nodeLast + 1];
        StructList.SectionFlag[] barIds = new StructList.SectionFlag[barLast + 1];
        string strResult = "";

        GetObject getObjects = new GetObject();
        getObjects.SetCommandPrompt(StructResultText(30));
        getObjects.GetMultiple(0, 0);
        if (getObjects.CommandResult() != Result.Success)
            return getObjects.CommandResult();

        int count = getObjects.ObjectCount;
        string str = "";
        for (int i = 0; i < count; i++)
        {
            RhinoObject ro = getObjects.Object(i).Object();
            str = ro.Attributes.GetUserString(StructureAnalysisModel.ElementKey);

            if (!string.IsNullOrEmpty(str))
            {
                ROBOTNode nd = ROBOTNode.Parse(sm, str);
                if (nd != null)
                {
                    int ii = nd.ID;
                    // An ID beyond the array grows it to ID + 1 and keeps the flags already set.
                    // IDs of 0 or less are ignored.
                    if (ii > nodeLast)
                    {
                        StructList.SectionFlag[] temp = new StructList.SectionFlag[ii + 1];
                        Array.Copy(nodeIds, temp, nodeLast + 1);
                        nodeIds = temp;
                        nodeLast = ii;
                    }
                    if (ii > 0)
                        nodeIds[ii] = StructList.SectionFlag.Selected;
                    // A string that parses as a node is never also tried as a bar.
                    continue;
                }

                RobotElement elem = RobotElement.Parse(str, sm);
                if (elem != null)
                {
                    int ii = elem.ID;
                    if (ii > barLast)
                    {
                        StructList.SectionFlag[] temp = new StructList.SectionFlag[ii + 1];
                        Array.Copy(barIds, temp, barLast + 1);
                        barIds = temp;
                        barLast = ii;
                    }
                    if (ii > 0)
                        barIds[ii] = StructList.SectionFlag.Selected;
                    continue;
                }
            }
        }
        int j;
        j = 1;
        // This finds the lowest selected node ID. If none is selected, j ends past nodeLast and no
        // NODE LIST line is written.
        while (j <= nodeLast)
        {
            if (nodeIds[j] == StructList.SectionFlag.Selected)
                break;
            j++;
        }
        string str2 = "";
        int numValues = 1;
        if (j <= nodeLast)
        {
            int first = j;
            // For example, if nodes 3, 5 and 8 are selected, str2 becomes "3, 5, 8, " and
            // numValues becomes 3. The backward scan below then finds 8, which gives "NODE LIST 3
            // 3 TO 8 CREATE 1 STEP 1; " followed by dre of that list.
            str2 += (j++) + ", ";
            while (j <= nodeLast)
            {
                if (nodeIds[j] == StructList.SectionFlag.Selected)
                {
                    str2 += j + ", ";
                    numValues++;
                }
                j++;
            }
            j = nodeLast;
            while (j > 0)
            {
                if (nodeIds[j] == StructList.SectionFlag.Selected)
                {
                    strResult += "NODE LIST " + numValues + " " + first + " TO " + j + " CREATE 1 STEP 1; " + StructList.dre(str2) + ";\n";
                    break;
                }
                j--;
            }
        }
        // The bar flags go through the same lowest, collect, highest sequence as the nodes,
        // producing one BAR LIST line.
        j = 1;
        while (j <= barLast)
        {
            if (barIds[j] == StructList.SectionFlag.Selected)
                break;
            j++;
        }
        str2 = "";
        numValues = 1;
        if (j <= barLast)
        {
            int first = j;
            str2 += (j++) + ", ";
            while (j <= barLast)
            {
                if (barIds[j] == StructList.SectionFlag.Selected)
                {
                    str2 += j + ", ";
                    numValues++;
                }
                j++;
            }
            j = barLast;
            while (j > 0)
            {
                if (barIds[j] == StructList.SectionFlag.Selected)
                {
                    strResult += "BAR LIST " + numValues + " " + first + " TO " + j + " CREATE 1 STEP 1; " + StructList.dre(str2) + ";\n";
                    break;
                }
                j--;
            }
        }
        // With nothing selected that parses, only a message is printed and the clipboard is left
        // unchanged.
        if (strResult != "")
        {
            Clipboard.SetText(strResult);
            printMessage(strResult + ";\n");
        }
        else
        {
            printMessage(StructResultText(29));
            return Result.Success;
        }
        RhinoDoc.ActiveDoc.Views.Redraw();
        return Result.Success;
    }

    /// <summary>
    /// Refills labels with colored axis markers for each bar or area element whose Rhino object
    /// exists and is visible. Red is the local X axis, green is Y and blue is Z.
    /// </summary>
    internal static void AddElementAxes(List<AxisLine> labels, StructureAnalysisModel sm)
    {
        labels.Clear();
        Color axialCol = Color.FromArgb(255, 0, 0);
        Color shearCol = Color.FromArgb(0, 255, 0);
        Color vecCol = Color.FromArgb(0, 0, 255);
        double dFactor = GGRhino.mScaleToCAD;
        double dScale1 = 0;
        int lastElem = sm.Data.Bars.Last;
        RhinoDoc doc = RhinoDoc.ActiveDoc;
        for (int i = 1; i <= lastElem; i++)
        {
            RobotElement elm = sm.Data.Bars[i];
            if (elm == null)
                continue;
            RhinoObject ro = doc.Objects.Find(elm.Guid);
            if ((ro != null) && (!ro.IsHidden))
            {
                if (elm.IsCurve())
                {
                    Curve c = elm.NodeCurve;
                    // The curve and plane are moved into CAD units with mXformToCAD, so the marker
                    // offset below is measured in CAD units.
                    c.Transform(GGRhino.mXformToCAD);
                    Plane pl = elm.OrientationPlane();
                    pl.Transform(GGRhino.mXformToCAD);
                    dScale1 = dFactor;
                    // The markers sit on the local X axis at min(mScaleToCAD, length/10) from the
                    // plane origin, so they stay on short bars. For example, a factor of 1 and a
                    // curve length of 5 give an offset of 0.5. Curve bars get no X marker.
                    dScale1 = Math.Min(dFactor, c.GetLength() / 10);
                    Point3d pt = pl.Origin + pl.XAxis * dScale1;
                    labels.Add(new AxisLine(pt, pt + pl.YAxis, shearCol));
                    labels.Add(new AxisLine(pt, pt + pl.ZAxis, vecCol));
                }
                else if (elm.IsArea())
                {
                    Plane orient = elm.OrientationPlane();
                    // Areas whose orientation plane is Plane.Unset get no markers.
                    if (orient == Plane.Unset)
                        continue;
                    orient.Transform(GGRhino.mXformToCAD);
                    Point3d ptBase = orient.Origin;
                    labels.Add(new AxisLine(ptBase, ptBase + orient.XAxis, axialCol));
                    labels.Add(new AxisLine(ptBase, ptBase + orient.YAxis, shearCol));
                    labels.Add(new AxisLine(ptBase, ptBase + orient.ZAxis, vecCol));
                }
            }
        }
    }

    /// <summary>
    /// Adds a beam for a section along a curve and returns the new object's id, or Guid.Empty when
    /// the section is null or no brep can be made. A linear curve with useBlock set becomes a block
    /// instance. Every other case becomes a brep swept by StructPropSec.dfr.
    /// </summary>
    internal static Guid AddBeamInstance(RhinoDoc doc, GeomXsect section, Curve curve, Point3d orientPoint, double rotation, string blockName, bool useBlock, ObjectAttributes attributes, ObjectAttributes blockAttributes, double tolerance, IfcCardinalPointReference cardinalPoint, bool option1, bool option2)
    {
        if (section == null)
            return Guid.Empty;
        Brep brep;
        if (useBlock)
        {
            // This element is built only to call BuildOrientationPlane with the given rotation.
            // Its constructor arguments are placeholders that no other code reads.
            StructElem elem = new StructElem(0, -1, -2, -3) { RotationAngle = rotation };
            if (curve.IsLinear(tolerance))
            {
                InstanceDefinition definition = doc.InstanceDefinitions.Find(blockName, false);
                // The block is created only on first use of its name. A temporary brep of the
                // section is added, turned into the block by GGRhino.amf on the current layer, and
                // then deleted, so only the definition remains.
                if (definition == null)
                {
                    brep = section.GetBrep(cardinalPoint, option1, option2);
                    if (brep == null)
                        return Guid.Empty;
                    Guid tempId = doc.Objects.AddBrep(brep);
                    RhinoObject tempObject = doc.Objects.Find(tempId);
                    GGRhino.amf(doc, tempObject, blockName, doc.Layers.CurrentLayerIndex);
                    definition = doc.InstanceDefinitions.Find(blockName, false);
                    doc.Objects.Delete(tempId, true);
                }
                double length = curve.GetLength();
                // The instance is scaled along world X by the curve length, so a 6-unit curve
                // gives a scale of (6, 1, 1). In orient * scale the scaling is applied first, and
                // the change of basis to the bar plane is applied second.
                Transform scale = Transform.Scale(Plane.WorldXY, length, 1, 1);
                Plane plane = elem.BuildOrientationPlane(curve.PointAtStart, curve.PointAtEnd, orientPoint);
                Transform orient = Transform.ChangeBasis(plane, Plane.WorldXY);
                return doc.Objects.AddInstanceObject(definition.Index, orient * scale, blockAttributes);
            }
        }
        // Curved paths and non-block requests both end here. This includes a curve that fails
        // IsLinear even when useBlock is true.
        brep = StructPropSec.dfr(section, curve, orientPoint, rotation, tolerance, cardinalPoint, option1, option2);
        if (brep == null)
            return Guid.Empty;
        return doc.Objects.AddBrep(brep, attributes);
    }
}

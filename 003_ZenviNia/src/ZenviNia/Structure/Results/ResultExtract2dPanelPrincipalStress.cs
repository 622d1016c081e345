/*
 * Extracts principal stresses for the finite elements that make up one panel. It looks up the
 * panel's object in Robot and parses its finite-element list into element numbers. For each
 * element found, it adds the element and its nodes to the shared model's collections. It then
 * passes those numbers to ResultsExtract2dPrincipalStress with mRobotNumbers set, so that
 * extractor finds the elements it needs in the collections filled here.
 */
using System.Collections.Generic;
using ZenviNia.Structure.ROBOT;
using Rhino.Geometry;
using RobotOM;
using Rhino;
using ZenviNia.Structure.StructLists;
using Rhino.Runtime;
namespace ZenviNia.Structure.Results
{
    public class ResultExtract2dPanelPrincipalStress : ResultsExtract2d
    {
        public ResultExtract2dPanelPrincipalStress(int element, int resultcase, Results2DOption opt, StructureAnalysisModel mb) : base(new List<int>() { element }, resultcase, opt, mb)
        { }
        internal override List<object> extractResult(IRobotApplication a, RobotResultServer b, RobotObjObjectServer c)
        {
            RobotPanel pan = model.robM.Panels[indices[0]];
            StructArea st = pan;
            // Only the first index is used, so one call covers exactly one panel; if Robot has no
            // object under the panel's number, the method returns null instead of a result list.
            RobotObjObject panel = a.Project.Structure.Objects.Get(st.Number) as RobotObjObject;
            if (panel == null)
                return null;
            string fes = panel.FiniteElems;
            ListDefinition membs = new ListDefinition(fes);
            // The finite-element string is expanded through the model's finite-element map into
            // individual element numbers, which serve both as Robot lookup keys and as keys for
            // the model collections below.
            List<int> ids = membs.GetMembers(model.robM.FiniteElementMap);
            RobotFiniteElementServer fe = a.Project.Structure.FiniteElems;
            RobotNodeServer nodes = a.Project.Structure.Nodes;

            foreach (int i in ids)
            {
                RobotFiniteElement rfe = (RobotFiniteElement)fe.Get(i);
                if (rfe != null)
                {
                    List<int> uids = new List<int>();
                    for (int j = 1; j <= rfe.Nodes.Count; j++)
                    {
                        int uid = rfe.Nodes.Get(j);
                        uids.Add(uid);
                        RobotNode rn = (RobotNode)nodes.Get(uid);
                        // Add is called once for each node of each element, so a node shared by
                        // several elements is added several times.
                        model.robM.Nodes.Add(new ROBOTNode(rn.Number, new Point3d(rn.X, rn.Y, rn.Z)));
                    }
                    model.robM.FiniteElements.Add(new FiniteElement(i, 0, uids.ToArray()));
                }
            }
            // The elements must already be in model.robM.FiniteElements at this point, because
            // mRobotNumbers makes the delegate look each id up in that collection and skip any it
            // cannot find.
            ResultsExtract2dPrincipalStress psr = new ResultsExtract2dPrincipalStress(ids, mResultCase, ResultOptions, model) { mRobotNumbers = true };
            return psr.extractResult(a, b, c);
        }
    }
}

/*
 * Turns raw result lists from the structural solver into Grasshopper data. The tree form puts each
 * inner list on branch path {i}, with i the outer list's index, and the list form wraps each item
 * in the Grasshopper type that matches its runtime class. Items that match none of these classes
 * are tried as numbers and dropped if that fails. The wrapper class itself holds a ResultsExtract
 * and adds only constructors, duplication and type names to the shared goo base.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using Rhino.Geometry;
using ZenviNia.Ifc;
using ZenviNia.Structure.Results;
using ZenviNia.Structure.StructLoads;

namespace ZenviNia.GH.Structure
{
	public class GH_ResultsExtract : GH_GG_Goo<ResultsExtract>
    {
        /// <summary>
        /// Branch paths follow outer list positions, so results[2] always lands on {2}.
        /// </summary>
        public static GH_Structure<IGH_Goo> convert(List<List<Object>> results)
        {
            GH_Structure<IGH_Goo> ret = new GH_Structure<IGH_Goo>();
            for (int i=0; i<results.Count; i++)
            {
                List <Object> list = results[i];
                // A null inner list is passed on as null instead of being converted.
                List<IGH_Goo> rs = list == null ? null : convert(list);
                ret.AppendRange(rs, new GH_Path(i));
            }
            return ret;
        }
        internal static List<IGH_Goo> convert(List<Object> results)
        {
            List<IGH_Goo> rs = new List<IGH_Goo>();
            // The type tests run in a fixed order and the first match wins, so if one result class
            // derives from another tested earlier, its items get the earlier class's wrapper.
            foreach (Object gg in results)
            {
                // Meshes pass through as plain Grasshopper meshes.
                Mesh m = gg as Mesh;
                if (m != null)
                    rs.Add(new GH_Mesh(m));
                else
                {
                    ResultSet2dElements rs2d = gg as ResultSet2dElements;
                    if (rs2d != null)
                        rs.Add(new GH_ResultSet2dElements(rs2d));
                    else
                    {
                        ResultSetNode rSN = gg as ResultSetNode;
                        if (rSN != null)
                            rs.Add(new GH_ResultSetNode(rSN));
                        else
                        {
                            ResultSet2dElementsPrincipalStress rs2dP = gg as ResultSet2dElementsPrincipalStress;
                            if (rs2dP != null)
                                rs.Add(new GH_ResultSetPrincipalStress(rs2dP));
                            else
                            {
                                ResultSet1dElements rs1 = gg as ResultSet1dElements;
                                if (rs1 != null)
                                    rs.Add(new GH_ResultSet1dElements(rs1));
                                else
                                {
                                    ResultSet1dElementForces rsF = gg as ResultSet1dElementForces;
                                    if (rsF != null)
                                        rs.Add(new GH_ResultSet1dElementForces(rsF));
                                    else
                                    {
                                        ResultSetModalFreq rsMF = gg as ResultSetModalFreq;
                                        if (rsMF != null)
                                            rs.Add(new GH_ResultSetModalFreqs(rsMF));
                                        else
                                        {
                                            ResultNodeReaction rNR = gg as ResultNodeReaction;
                                            if (rNR != null)
                                                rs.Add(new GH_ResultNodeReaction(rNR));
                                            else
                                            {
                                                ResultPanelReduced rPR = gg as ResultPanelReduced;
                                                if (rPR != null)
                                                    rs.Add(new GH_ResultPanelReduced(rPR));
                                                else
                                                {
                                                    ResultSetFootfall rSF = gg as ResultSetFootfall;
                                                    if (rSF != null)
                                                        rs.Add(new GH_ResultSetFootfall(rSF));
                                                    else
                                                    {
                                                        try
                                                        {
                                                            // Anything else is tried as a number: a null item
                                                            // gives 0, numeric text is read with the current
                                                            // culture, and a section property wrapper gives its
                                                            // ID.
                                                            double d = Convert.ToDouble(gg);
                                                            rs.Add(new GH_Number(d));
                                                        }catch
                                                        { }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return rs;
        }


        public GH_ResultsExtract()
            : base() { }
        public GH_ResultsExtract(ResultsExtract a)
            : base(a) { }
        /// <summary>
        /// The copy wraps the same ResultsExtract as the source.
        /// </summary>
        public GH_ResultsExtract(GH_ResultsExtract a)
            : base(a.Value) { }
        public override IGH_Goo Duplicate()
        {
            return new GH_ResultsExtract(this);
        }

        public override String TypeDescription { get => "Structural Result2dDerivedStress"; }

        public override string TypeName { get => "StrResult2dDerivedStress"; }

    }
}

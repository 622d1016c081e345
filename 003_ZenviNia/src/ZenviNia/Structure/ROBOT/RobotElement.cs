/*
 * Base for Robot linear elements that adds static text parsing into RobotBar objects and a short
 * Robot-style text form. Parse splits a line into words, and ParseBarFields reads a "body" record
 * into a bar with index, nodes and optional extra fields.
 */
using System.Collections.Generic;
using Rhino.Geometry;
using ZenviNia.Ifc;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using Newtonsoft.Json;

namespace ZenviNia.Structure.ROBOT
{
    /// <summary>
    /// Class to manage linear finite element definitions in RoBot Structural Analysis
    /// </summary>
    public class RobotElement : StructElem, IStructBeam
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public RobotElement() { }
        internal RobotElement(RobotElement a) : base(a) { }
        internal RobotElement(IStructElement a) : base(a) { }
        internal RobotElement(StructElem a) : base(a) { }

        internal static RobotBar Parse(string strDef, StructureAnalysisModel sm)
        {
            return ParseBarFields(TextParser.cbs(strDef), sm);
        }
        internal static RobotBar ParseBarFields(List<string> words, StructureAnalysisModel sm)
        {
            // "body" is matched ignoring case. words[2] and words[3] go into the RobotBar
            // constructor's node arguments with section -1. For example, "body 5 10 11" gives bar
            // 5 from node 10 to node 11. With only an index, bar stays null and null is returned.
            if(words.Count >= 1 && string.Compare(words[0],"body", true) == 0)
            {
                int ind = int.Parse(words[1]);
                int matInd = 0;
                int iNOff = 0;
                RobotBar bar = null;
                if(words.Count > 2)
                {
                    matInd= int.Parse(words[2]);
                    if(words.Count > 3)
                    {
                        iNOff = int.Parse(words[3]);
                    }
                    bar = new RobotBar(ind, -1, matInd, iNOff);
                    // Once a fifth word exists, words[4] through words[7] are all read, as dwb,
                    // gamma, PropID and dst. Gamma is parsed with valleBex.ni. Fewer than eight
                    // words then fail on the index.
                    if (words.Count > 4)
                    {
                        bar.dwb = int.Parse(words[4]);
                        bar.gamma = double.Parse(words[5], valleBex.ni);
                        bar.PropID = int.Parse(words[6]);
                        bar.dst = int.Parse(words[7]);
                    }
                }
                return bar;
            }
            return null;
        }
        internal static RobotBar CreateBar(int ind)
        {
            return new RobotBar(ind, -1, -2, -3);
        }
        /// <summary>
        /// Gives "index, start node, end node", for example "5, 10, 11".
        /// </summary>
        public string ToRobot()
        {
            return Index.ToString() + ", " + NodeA.ToString() + ", " + NodeB.ToString() ;
        }
    }
}

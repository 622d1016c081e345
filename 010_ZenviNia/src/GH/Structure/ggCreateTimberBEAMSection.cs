/*
 * Creates a Robot timber beam section from a profile, a name and a material. The material is
 * accepted either as a GH_StructMaterial, which must be of TIMBER type, or as any other goo whose
 * ToString text names a new StructMaterial. The profile is converted by
 * GH_StructProfileShape.convert, and rectangular or circular properties select RobotTimberBeamRect
 * or RobotTimberBeamCirc. The section is registered with ggGHUtil.addSection, its ID is added to
 * mExistData and it is output as GH_StructPropSec.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using System;
using System.Drawing;
using System.Linq;
using Rhino.Geometry;

using ZenviNia.Structure;
using ZenviNia.GH.Types;
using KR = KarambaCommon.Rhino;

using ZenviNia.Structure.ROBOT;
using ZenviNia.Structure.ROBOT.Timber;
using Rhino.Collections;
using ZenviNia.GGRhino;
using ZenviNia.GH.Commands;
using ZenviNia.GH.Structure.Karamba.Results;

namespace ZenviNia.GH.Structure
{
    public class ggCreateTimberBEAMSection : ggCreateSectionProperty
    {
        public ggCreateTimberBEAMSection() : base(ggGH.mPref + "Create Timber Section Property", "ggTP", "Create Timber Section Property") { }
        /// <summary>
        /// Places the component in the quarternary ribbon group.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.quarternary; } }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Profile", "P", "StructBaseProperty", GH_ParamAccess.item);
            pManager.AddTextParameter("Name", "N", "Name for Property", GH_ParamAccess.item);
            pManager.AddGenericParameter("Material", "M", "Property Material", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager) { pManager.AddGenericParameter("Timber Section Property ", "P", "Timber Section Property", GH_ParamAccess.item); }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_Goo goo = null;
            // Starts as an empty string; the name read below is unchecked, so an unwired name
            // leaves the section named "".
            GH_String gName = new GH_String("");
            if (DA.GetData(0, ref goo))
            {
                DA.GetData(1, ref gName);
                IGH_Goo gMat = null;
                if (DA.GetData(2, ref gMat))
                {
                    string strMaterial = "";
                    // The `as` cast yields null for any goo that is not a GH_StructMaterial, which
                    // sends it to the text fallback below.
                    GH_StructMaterial ggTimberMat = gMat as GH_StructMaterial;

                    StructMaterial tMat = null;

                    if (ggTimberMat != null)
                    {

                        // A structural material of any other type is rejected before a section is
                        // built.
                        if (ggTimberMat.Value.mMaterialType != StructMaterial.MaterialTypes.TIMBER)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Material must be Timber!");
                            return;
                        }

                        tMat = ggTimberMat.Value;
                    }
                    else
                    {
                        // Any other goo is named by its ToString text; for example, a text input's
                        // string becomes the new material's name.
                        strMaterial = gMat.ToString();
                        if (string.IsNullOrEmpty(strMaterial))
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid Material");
                            return;
                        }
                        // The fallback material is created with 0 as its first argument and the
                        // text as its name, without checking that this name is a timber grade.
                        tMat = new StructMaterial(0, strMaterial);
                    }

                    
                
                    // convert returns null when it cannot read the profile goo; that case reaches
                    // the final error branch.
                    ZenviNia.Structure.Props.StructBaseProperties gProp = GH_StructProfileShape.convert(goo);
                    if (gProp != null)
                    {
                        // Rectangular is tested first, then circular; any other
                        // StructBaseProperties subclass ends in an error.
                        ZenviNia.Structure.Props.StructRectProperties gRectProperties = gProp as ZenviNia.Structure.Props.StructRectProperties;
                        if (gRectProperties != null)
                        {
                            RobotTimberBeamRect robotTimberBeamRect = new RobotTimberBeamRect(gName.Value, tMat, gRectProperties);

                            // The section is registered before its ID is recorded and output.
                            ggGHUtil.addSection(robotTimberBeamRect);
                            mExistData.Add(robotTimberBeamRect.ID);
                            // The registered section object is the one that gets wrapped for
                            // output.
                            DA.SetData(0, new GH_StructPropSec(robotTimberBeamRect));
                        }
                        else
                        {
                            ZenviNia.Structure.Props.StructCircProperties gCircProperties = gProp as ZenviNia.Structure.Props.StructCircProperties;
                            if (gCircProperties != null)
                            {
                                RobotTimberBeamCirc robotTimberBeamCirc = new RobotTimberBeamCirc(gName.Value, tMat, gCircProperties);

                                ggGHUtil.addSection(robotTimberBeamCirc);
                                mExistData.Add(robotTimberBeamCirc.ID);
                                DA.SetData(0, new GH_StructPropSec(robotTimberBeamCirc));
                            }
                            else
                            {
                                // A non-null profile that is neither rectangular nor circular
                                // stops the solve here with no output.
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Timber Profile not recognized, please contact Alex!");
                                return;
                            }
                        }

                    }
                    else 
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Profile identification from string to be implemented!");
                }
            }
        }
        
    /// <summary>
    /// GUID identifies this component in saved definitions.
    /// </summary>
    public override Guid ComponentGuid { get { return new Guid("{AB589D02-A5F9-4de3-A7F2-E8CC0E17C36B}"); } }
        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.props; } }

    }
}

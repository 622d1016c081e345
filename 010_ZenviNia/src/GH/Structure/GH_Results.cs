/*
 * Wraps each structural result or option type in a Grasshopper goo class so it can travel through
 * Grasshopper parameters and wires. Every wrapper derives from GH_GG_Goo<T> and follows the same
 * pattern. A default constructor wraps a freshly built value, a second constructor wraps a value
 * it is given, and a copy constructor passes the source wrapper's Value to the base. Duplicate
 * goes through that copy constructor. TypeName and TypeDescription are the labels Grasshopper
 * shows for the data, and some of them differ from the class names, such as "Beam Forces" and
 * "NodeDisp".
 */
using ZenviNia.Structure;
using ZenviNia.GH;
using Grasshopper.Kernel.Types;
using ZenviNia.Structure.Results;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Goo wrapper for a set of results on 1D elements, used when such a set is passed between
    /// components.
    /// </summary>
    public class GH_ResultSet1dElements : GH_GG_Goo<ResultSet1dElements>
    {
        /// <summary>
        /// A wrapper created with no argument still holds a newly constructed, empty result set
        /// rather than null.
        /// </summary>
        public GH_ResultSet1dElements() : base(new ResultSet1dElements()) { }
        public GH_ResultSet1dElements(ResultSet1dElements a) : base(a) { }
        /// <summary>
        /// Copy constructor: it hands the source wrapper's Value to the base constructor, and
        /// whatever copying happens is done there.
        /// </summary>
        public GH_ResultSet1dElements(GH_ResultSet1dElements a) : base(a.Value) { }
        /// <summary>
        /// Duplicate returns a new wrapper of the same concrete type by way of the copy
        /// constructor, so the result keeps this class's TypeName and TypeDescription.
        /// </summary>
        public override IGH_Goo Duplicate() { return new GH_ResultSet1dElements(this); }
        public override string TypeDescription { get { return "Structural ResultSet1dElements"; } }
        public override string TypeName { get { return "StrResultSet1dElements"; } }
    }
    /// <summary>
    /// Goo wrapper for 1D element force results; Grasshopper users see it under the beam-forces
    /// labels below.
    /// </summary>
    public class GH_ResultSet1dElementForces : GH_GG_Goo<ResultSet1dElementForces>
    {
        public GH_ResultSet1dElementForces() : base(new ResultSet1dElementForces()) { }
        public GH_ResultSet1dElementForces(ResultSet1dElementForces a) : base(a) { }
        public GH_ResultSet1dElementForces(GH_ResultSet1dElementForces a) : base(a.Value) { }
        public override IGH_Goo Duplicate() { return new GH_ResultSet1dElementForces(this); }
        public override string TypeDescription { get { return "Structural Result Beam Forces"; } }
        public override string TypeName { get { return "StrResultBeamForces"; } }
    }
    /// <summary>
    /// Wraps the options object for 1D results so the options can be wired into components as data.
    /// </summary>
    public class GH_Results1dOptions : GH_GG_Goo<Results1DOption>
    {
        public GH_Results1dOptions() : base(new Results1DOption()) { }
        public GH_Results1dOptions(Results1DOption a) : base(a) { }
        public GH_Results1dOptions(GH_Results1dOptions a) : base(a.Value) { }
        public override IGH_Goo Duplicate() { return new GH_Results1dOptions(this); }
        public override string TypeDescription { get { return "Structural Result1dOptions"; } }
        public override string TypeName { get { return "StrResult1dOptions"; } }
    }
    /// <summary>
    /// Wraps the options object for 2D results, following the same constructor and Duplicate
    /// pattern as the 1D options.
    /// </summary>
    public class GH_Results2dOptions : GH_GG_Goo<Results2DOption>
    {
        public GH_Results2dOptions() : base(new Results2DOption()) { }
        public GH_Results2dOptions(Results2DOption a) : base(a) { }
        public GH_Results2dOptions(GH_Results2dOptions a) : base(a.Value) { }
        public override IGH_Goo Duplicate() { return new GH_Results2dOptions(this); }
        public override string TypeDescription { get { return "Structural Result2dOptions"; } }
        public override string TypeName { get { return "StrResult2dOptions"; } }
    }
    /// <summary>
    /// Goo wrapper for a set of buckling load factors.
    /// </summary>
    public class GH_ResultSetBucklingFactors : GH_GG_Goo<ResultSetBucklingFactors>
    {
        public GH_ResultSetBucklingFactors() : base(new ResultSetBucklingFactors()) { }
        public GH_ResultSetBucklingFactors(ResultSetBucklingFactors a) : base(a) { }
        public GH_ResultSetBucklingFactors(GH_ResultSetBucklingFactors a) : base(a.Value) { }
        public override IGH_Goo Duplicate() { return new GH_ResultSetBucklingFactors(this); }
        public override string TypeDescription { get { return "Structural Result Set Buckling Load Factors"; } }
        public override string TypeName { get { return "StrResultSetBucklingLoadFactors"; } }
    }
    /// <summary>
    /// Goo wrapper for a set of modal frequencies.
    /// </summary>
    public class GH_ResultSetModalFreqs : GH_GG_Goo<ResultSetModalFreq>
    {
        public GH_ResultSetModalFreqs() : base(new ResultSetModalFreq()) { }
        public GH_ResultSetModalFreqs(ResultSetModalFreq a) : base(a) { }
        public GH_ResultSetModalFreqs(GH_ResultSetModalFreqs a) : base(a.Value) { }
        public override IGH_Goo Duplicate() { return new GH_ResultSetModalFreqs(this); }
        public override string TypeDescription { get { return "Structural ResultSetModalFrequencies"; } }
        public override string TypeName { get { return "StrResultSetModalFrequencies"; } }
    }
    /// <summary>
    /// Goo wrapper for a footfall summary result set; its TypeName string contains a space.
    /// </summary>
    public class GH_ResultSetFootfallSummary : GH_GG_Goo<ResultSetFootfallSummary>
    {
        public GH_ResultSetFootfallSummary() : base(new ResultSetFootfallSummary()) { }
        public GH_ResultSetFootfallSummary(ResultSetFootfallSummary a) : base(a) { }
        public GH_ResultSetFootfallSummary(GH_ResultSetFootfallSummary a) : base(a.Value) { }
        public override IGH_Goo Duplicate() { return new GH_ResultSetFootfallSummary(this); }
        public override string TypeDescription { get { return "Structural Result Set Footfall Summary"; } }
        public override string TypeName { get { return "StrResultSetFootfall Summary"; } }
    }
    /// <summary>
    /// Goo wrapper for a node result set, which users see under the node-displacement labels.
    /// </summary>
    public class GH_ResultSetNode : GH_GG_Goo<ResultSetNode>
    {
        public GH_ResultSetNode() : base(new ResultSetNode()) { }
        public GH_ResultSetNode(ResultSetNode a) : base(a) { }
        public GH_ResultSetNode(GH_ResultSetNode a) : base(a.Value) { }
        public override IGH_Goo Duplicate() { return new GH_ResultSetNode(this); }
        public override string TypeDescription { get { return "Structural ResultSetNodeDisp"; } }
        public override string TypeName { get { return "StrResultSetNodeDisp"; } }
    }
    /// <summary>
    /// Goo wrapper for a node mass result; unlike the other wrappers, its default value is built
    /// from explicit constructor arguments.
    /// </summary>
    public class GH_ResultNodeMass : GH_GG_Goo<ResultNodeMass>
    {
        /// <summary>
        /// The default instance is built with 0 and an empty string as its constructor arguments.
        /// </summary>
        public GH_ResultNodeMass() : base(new ResultNodeMass(0,"")) { }
        public GH_ResultNodeMass(ResultNodeMass a) : base(a) { }
        public GH_ResultNodeMass(GH_ResultNodeMass a) : base(a.Value) { }
        public override IGH_Goo Duplicate() { return new GH_ResultNodeMass(this); }
        public override string TypeDescription { get { return "Structural ResultNodeMass"; } }
        public override string TypeName { get { return "StrResultNodeMass"; } }
    }
    /// <summary>
    /// Goo wrapper for a set of results on 2D elements.
    /// </summary>
    public class GH_ResultSet2dElements : GH_GG_Goo<ResultSet2dElements>
    {
        public GH_ResultSet2dElements() : base(new ResultSet2dElements()) { }
        public GH_ResultSet2dElements(ResultSet2dElements a) : base(a) { }
        public GH_ResultSet2dElements(GH_ResultSet2dElements a) : base(a.Value) { }
        public override IGH_Goo Duplicate() { return new GH_ResultSet2dElements(this); }
        public override string TypeDescription { get { return "Structural ResultSet2dElements"; } }
        public override string TypeName { get { return "StrResultSet2dElements"; } }
    }
    /// <summary>
    /// Goo wrapper for principal stress results on 2D elements; it is exposed under the shorter
    /// PrincipalStress name.
    /// </summary>
    public class GH_ResultSetPrincipalStress : GH_GG_Goo<ResultSet2dElementsPrincipalStress>
    {
        public GH_ResultSetPrincipalStress() : base(new ResultSet2dElementsPrincipalStress()) { }
        public GH_ResultSetPrincipalStress(ResultSet2dElementsPrincipalStress a) : base(a) { }
        public GH_ResultSetPrincipalStress(GH_ResultSetPrincipalStress a) : base(a.Value) { }
        public override IGH_Goo Duplicate() { return new GH_ResultSetPrincipalStress(this); }
        public override string TypeDescription { get { return "Structural ResultSetPrincipalStress"; } }
        public override string TypeName { get { return "StrResultSetPrincipalStress"; } }
    }
    /// <summary>
    /// Goo wrapper for a utilization result set.
    /// </summary>
    public class GH_ResultSetUtilizations : GH_GG_Goo<ResultSetUtilization>
    {
        public GH_ResultSetUtilizations() : base(new ResultSetUtilization()) { }
        public GH_ResultSetUtilizations(ResultSetUtilization a) : base(a) { }
        public GH_ResultSetUtilizations(GH_ResultSetUtilizations a) : base(a.Value) { }
        public override IGH_Goo Duplicate() { return new GH_ResultSetUtilizations(this); }
        public override string TypeDescription { get { return "Structural ResultSetUtilizations"; } }
        public override string TypeName { get { return "StrResultSetModalUtilizations"; } }
    }
    /// <summary>
    /// Goo wrapper for a detailed footfall result set, as distinct from the footfall summary
    /// wrapper above.
    /// </summary>
    public class GH_ResultSetFootfall : GH_GG_Goo<ResultSetFootfall>
    {
        public GH_ResultSetFootfall() : base(new ResultSetFootfall()) { }
        public GH_ResultSetFootfall(ResultSetFootfall a) : base(a) { }
        public GH_ResultSetFootfall(GH_ResultSetFootfall a) : base(a.Value) { }
        public override IGH_Goo Duplicate() { return new GH_ResultSetFootfall(this); }
        public override string TypeDescription { get { return "Structural ResultSetFootfall"; } }
        public override string TypeName { get { return "StrResultSetFootfall"; } }
    }
}

/*
 * Defines three Rhino object-picking prompts that carry command-line options.
 * AnalysisSettingsInput picks surfaces and offers a tolerance, size and scale, plus starting
 * numbers for nodes, beams, plates and properties. IntegerCurveInput picks curves with one integer
 * option. ModelDefaultsInput picks curves, and its ReadOptions copies the changed option into its
 * own fields and into StructureModel.Settings. Each constructor only sets the prompt, the geometry
 * filter and the options; the caller runs the pick.
 */
using ZenviNia.Structure;

using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Linq;

internal class AnalysisSettingsInput : GetObject
{

	internal OptionDouble ToleranceOption, SizeOption, ScaleOption;
	internal OptionInteger NodeNumberOption, BeamNumberOption, PlateNumberOption, PropertyNumberOption, GroupNumberOption, ColorOption;
	/// <summary>
	/// Indexes that Rhino assigns to each added option, for matching against the index of the
	/// option the user picks.
	/// </summary>
	internal int ToleranceIndex, SizeIndex, ScaleIndex, NodeNumberIndex, BeamNumberIndex, PlateNumberIndex, PropertyNumberIndex, GroupNumberIndex, ColorIndex;

	internal AnalysisSettingsInput(string prompt, double tolIn, double loadIn, double massIn)
	{
		StructureAnalysisModel analysis = new StructureAnalysisModel(loadIn);
		ToleranceOption = new OptionDouble(tolIn);
		SizeOption = new OptionDouble(loadIn);
		ScaleOption = new OptionDouble(massIn);
		// Each numbering starts one past the last number in a model built from loadIn, but never
		// below 1: Last 41 gives 42, and Last 0 or -1 gives 1.
		NodeNumberOption = new OptionInteger(Math.Max(analysis.Data.RobotNodes.Last + 1, 1));
		BeamNumberOption = new OptionInteger(Math.Max(analysis.Data.Lines.Last + 1, 1));
		PlateNumberOption = new OptionInteger(Math.Max(analysis.Data.Areas.Last + 1, 1));
		GroupNumberOption = new OptionInteger(1);
		ColorOption = new OptionInteger(1);
		PropertyNumberOption = new OptionInteger(1);

		SetCommandPrompt(prompt);
		GeometryFilter = ObjectType.Surface;
		ToleranceIndex = AddOptionDouble(StringTable.qtp(30175), ref ToleranceOption);
		SizeIndex = AddOptionDouble(StringTable.qtp(30188), ref SizeOption);
		ScaleIndex = AddOptionDouble(StringTable.qtp(30093), ref ScaleOption);
		NodeNumberIndex = AddOptionInteger(StringTable.qtp(29823), ref NodeNumberOption);
		BeamNumberIndex = AddOptionInteger(StringTable.qtp(29750), ref BeamNumberOption);
		PlateNumberIndex = AddOptionInteger(StringTable.qtp(29935), ref PlateNumberOption);
		// PropertyNumberOption starts at 1, like the group and color options.
		PropertyNumberIndex = AddOptionInteger(StringTable.qtp(29829), ref PropertyNumberOption);
	}

}

/// <summary>
/// Curve picker whose single integer option starts at nIn.
/// </summary>
internal class IntegerCurveInput : GetObject
{
	internal OptionInteger IntegerOption;

	internal IntegerCurveInput(int nIn)
	{
		IntegerOption = new OptionInteger(nIn);
		SetCommandPrompt(StringTable.qtp(31576));
		GeometryFilter = ObjectType.Curve;
		int optionIndex = AddOptionInteger(StringTable.qtp(31508), ref IntegerOption);
	}
}

internal class ModelDefaultsInput : GetObject
{
	/// <summary>
	/// Indexes returned by the AddOption calls, which ReadOptions compares with the index of the
	/// chosen option.
	/// </summary>
	int toleranceIndex, propertyIndex, groupIndex, colorIndex;
	OptionInteger colorOption, propertyOption, groupOption;
	OptionDouble toleranceOption;
	internal double NodeTolerance;
	internal int DefaultProperty, DefaultGroup, DefaultColor;

	internal ModelDefaultsInput(string prompt, double tolIn, int def, int group, int n)
	{
		SetCommandPrompt(prompt);
		// The public fields start equal to the option values, so they hold the passed-in defaults
		// until ReadOptions sees a change.
		DefaultColor = n;
		DefaultProperty = def;
		DefaultGroup = group;
		NodeTolerance = tolIn;
		colorOption = new OptionInteger(n);
		propertyOption = new OptionInteger(def);
		groupOption = new OptionInteger(group);
		toleranceOption = new OptionDouble(tolIn);
		GeometryFilter = ObjectType.Curve;
		toleranceIndex = AddOptionDouble(StringTable.qtp(31523), ref toleranceOption, StringTable.qtp(31537));
		propertyIndex = AddOptionInteger(StringTable.qtp(31712), ref propertyOption, StringTable.qtp(31728));
		groupIndex = AddOptionInteger(StringTable.qtp(31627), ref groupOption, StringTable.qtp(31640));
		colorIndex = AddOptionInteger(StringTable.qtp(31664), ref colorOption, StringTable.qtp(31675));
	}

	internal bool ReadOptions()
	{
		// Option() refers to the option picked in the last Get, so call this only after Get has
		// returned an option result.
		CommandLineOption clo = Option();
		int idx = clo.Index;
		if (idx == toleranceIndex)
		{
			NodeTolerance = toleranceOption.CurrentValue;
			// Settings keep the tolerance multiplied by mScaleFromCAD: a tolerance of 0.01 with a
			// factor of 1000 stores 10.
			StructureModel.Settings.dNodeTol = NodeTolerance * ZenviNia.GGRhino.GGRhino.mScaleFromCAD;
		}
		else if (idx == propertyIndex)
		{
			DefaultProperty = propertyOption.CurrentValue;
			StructureModel.Settings.defaultProperty = DefaultProperty;
		}
		else if (idx == groupIndex)
		{
			DefaultGroup = groupOption.CurrentValue;
			StructureModel.Settings.defaultGroup = DefaultGroup;
		}
		else if (idx == colorIndex)
			DefaultColor = colorOption.CurrentValue;
		return true;
	}
}

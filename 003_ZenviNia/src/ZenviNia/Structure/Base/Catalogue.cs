using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ZenviNia.Structure.Props;

namespace ZenviNia.SectionCatalogue
{
    /// <summary>The profiles of one category (e.g. "UB") of a catalogue.</summary>
    internal class StructPropCollection
    {
        internal string mName, mTitle;
        internal SortedDictionary<string, StructBaseProperties> mProperties = new SortedDictionary<string, StructBaseProperties>(StringComparer.OrdinalIgnoreCase);
        internal StructPropCollection(string name, string title)
        {
            mName = name ?? "";
            mTitle = title ?? "";
        }
        internal void addProperty(StructBaseProperties p)
        {
            if (p != null)
                mProperties[p.Title ?? ""] = p;
        }
        internal StructBaseProperties find(string title) => title != null && mProperties.TryGetValue(title, out StructBaseProperties p) ? p : null;
    }

    /// <summary>A section catalogue (region): its categories of profiles.</summary>
    internal class StructRegCollection
    {
        internal string mStrTitle;
        internal Dictionary<string, StructPropCollection> profileList = new Dictionary<string, StructPropCollection>(StringComparer.OrdinalIgnoreCase);
        internal string RegionTitle => mStrTitle;
        internal StructRegCollection(string title) { mStrTitle = title ?? ""; }
        internal StructPropCollection findCatProfile(string category) => category != null && profileList.TryGetValue(category, out StructPropCollection c) ? c : null;
        /// <summary>The profile of that title, in the category given or, with none, in any category.</summary>
        internal StructBaseProperties findCatProfile(string category, string title)
        {
            if (!string.IsNullOrEmpty(category))
                return findCatProfile(category)?.find(title);
            foreach (StructPropCollection c in profileList.Values)
            {
                StructBaseProperties p = c.find(title);
                if (p != null)
                    return p;
            }
            return null;
        }
        internal void addProfileSet(StructPropCollection set) => profileList[set.mName] = set;
        internal IEnumerable<StructBaseProperties> findCatProfileRegEx(Regex pattern) => profileList.Values.SelectMany(c => c.mProperties.Values).Where(p => pattern.IsMatch(p.Title ?? ""));
        /// <summary>The material group the catalogue gives the section, or "" when it does not list it.</summary>
        internal string getSteelMaterial(StructIProperties section, double thkFlange)
        {
            StructBaseProperties p = findCatProfile("", section?.Title);
            return p == null ? "" : p.CatagogueGroup ?? "";
        }
        /// <summary>Menu of the catalogue: one entry per category, one per profile below it.</summary>
        internal ToolStripMenuItem getItem(EventHandler clicked)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(mStrTitle);
            foreach (StructPropCollection c in profileList.Values)
            {
                ToolStripMenuItem cat = new ToolStripMenuItem(c.mName);
                foreach (StructBaseProperties p in c.mProperties.Values)
                    cat.DropDownItems.Add(new ToolStripMenuItem(p.Title, null, clicked));
                item.DropDownItems.Add(cat);
            }
            return item;
        }
        /// <summary>Writes the profiles into an IFC project library; scale turns model units into the library's.</summary>
        internal void addToProject(ZenviNia.Ifc.IfcProjectLibrary library, double scale)
        {
            foreach (StructBaseProperties p in profileList.Values.SelectMany(c => c.mProperties.Values))
                p.GetIFC(library.Database, scale);
        }
    }

    public partial class StructCatalogueCollection
    {
        /// <summary>Loads the catalogues of the user's profile folder.</summary>
        internal void fillCatalogueCollection()
        {
            catalogueCollections = new SortedDictionary<string, StructRegCollection>(StringComparer.OrdinalIgnoreCase);
            LoadCatalogueDirectory("");
        }
        internal StructBaseProperties getSectionData(string name) => string.IsNullOrEmpty(name) ? null : FindProperties(name);
    }
}

namespace ZenviNia.Structure
{
    /// <summary>An item whose handling waits until the model is complete: a pair of nodes to join.</summary>
    internal class DeferredItem : NodePair
    {
        internal DeferredItem(int a, int b) : base(a, b) { }
    }

    /// <summary>A Robot selection text (e.g. a panel's finite elements "1to40").</summary>
    internal class ListDefinition
    {
        internal string mText;
        internal ListDefinition(string text) { mText = text ?? ""; }
        /// <summary>The numbers of the text, each taken through map when it is there.</summary>
        internal List<int> GetMembers(Dictionary<int, int> map)
        {
            List<int> ids = new List<int>();
            foreach (string t in StructLists.StructList.drd(mText))
                StructLists.StructList.ParseRange(t, ids);
            return ids.Select(i => map != null && map.TryGetValue(i, out int m) ? m : i).Distinct().ToList();
        }
    }
}

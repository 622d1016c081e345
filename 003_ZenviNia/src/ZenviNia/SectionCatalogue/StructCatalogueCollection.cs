/*
 * Builds a sorted map of region collections on first use, through either the Regions property or
 * getRegionTitles, and lists the title of each region.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZenviNia.SectionCatalogue
{
    public partial class StructCatalogueCollection
    {
        /// <summary>
        /// Stays null until first read, and both accessors fill it before use.
        /// </summary>
        private SortedDictionary<string, StructRegCollection> catalogueCollections = null;
        internal void Reset()
        {
        }
        internal SortedDictionary<string, StructRegCollection> Regions
        {
            get
            {
                if (catalogueCollections == null)
                    fillCatalogueCollection();
                return catalogueCollections;
            }
        }
        public List<string> getRegionTitles()
        {
            if (catalogueCollections == null)
                fillCatalogueCollection();
            // Titles come out in key order, not title order, and repeated titles are kept.
            return catalogueCollections.Values.Select(x => x.RegionTitle).ToList();
        }
    }
}

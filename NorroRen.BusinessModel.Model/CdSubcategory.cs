/*
 * Describes one disclosure subcategory by its codes, descriptions and subcategory type;
 * DisplayOrder is an int that reads 0 when unset.
 */
using System;

namespace NorroRen.BusinessModel.Model
{
    [Serializable]
    public class CdSubcategory 
    {
        public string DisclosureCategoryCode { get; set; }
        public string SubcategoryTypeCode { get; set; }
        public string SubcategoryTypeDesc { get; set; }
        public string SubcategoryCode { get; set; }
        public string SubcategoryDesc { get; set; }
        public int DisplayOrder { get; set; }
    }
}

using System;

namespace NorroRen.BusinessModel.Model.G37
{
    /// <summary>
    /// Serializable pair of an organization's TorrotoId and its display name.
    /// </summary>
    [Serializable]
    public class G37Organization
    {
        public string TorrotoId { get; set; }
        public string OrganizationName { get; set; }
    }
}

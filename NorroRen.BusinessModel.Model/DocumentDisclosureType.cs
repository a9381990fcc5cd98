/*
 * A plain holder pairing a Key and a disclosure type with the Label and Text to show.
 */
using System;

namespace NorroRen.BusinessModel.Model
{
    [Serializable]
    public class DocumentDisclosureType
    {
        public string Key { get; set; }
        public string DisclosureType { get; set; }
        public string Label { get; set; }
        public string Text { get; set; }
    }
}

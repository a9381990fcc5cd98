/*
 * Holds two short codes that tell thumbnail images apart from full-size images.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorroRen.BusinessModel.Model
{
    public class SubmissionImageType
    {
        public const string Thumbnail = "_T";
        public const string FullSize = "_F";
    }
}

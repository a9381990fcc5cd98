/*
 * Carries three independent availability flags, HasArs, HasVrdo and HasArd, each false by default.
 */
using System;

namespace NorroRen.BusinessModel.Model
{
    [Serializable]
    public class ArsVrdoArdAvailability
    {
        public bool HasArs { get; set; }
        public bool HasVrdo { get; set; }
        public bool HasArd { get; set; }
    }
}

/*
 * Pairs a state code with its description.
 */
using System;

namespace NorroRen.BusinessModel.Model
{
    [Serializable]
    public class State
    {
        public string StateCode { get; set; }
        public string StateDescription { get; set; }
    }
}

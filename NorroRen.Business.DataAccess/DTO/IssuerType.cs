/*
 * Pairs an issuer type code with its description.
 */
using System;

namespace NorroRen.Business.DataAccess.DTO
{
    [Serializable]
    public class IssuerType
    {
        public string IssuerTypeCode { get; set; }
        public string IssuerTypeDesc { get; set; }
    }
}

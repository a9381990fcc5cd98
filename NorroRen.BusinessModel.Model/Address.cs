/*
 * Serializable postal address whose fields are set one by one or all at once by the six-argument
 * constructor, with CompleteAddress joining only the two street lines.
 */
using System;

namespace NorroRen.BusinessModel.Model
{
    [Serializable]
    public class Address
    {

        public Address() { }

        public Address(string address1, string address2, string city,
                       string state, string country, string zipCode)
        {
            Address1 = address1;
            Address2 = address2;
            City = city;
            State = state;
            Country = country;
            ZipCode = zipCode;
        }

        /// <summary>
        /// Joins Address1 and Address2 with a bare comma and ignores city, state, country and zip.
        /// A null line concatenates as empty, so Address1 "12 Main" with no Address2 gives "12
        /// Main,".
        /// </summary>
        public string CompleteAddress 
        { 
            get 
            { 
                return Address1 + "," + Address2; 
            } 
        }

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Country { get; set; }

        public string ZipCode { get; set; }
    }

}

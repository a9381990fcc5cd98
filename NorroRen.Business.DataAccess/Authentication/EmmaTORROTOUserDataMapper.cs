/*
 * Turns the gateway's User2 record into the EmmaTORROTOUserData used for site permissions.
 * Personal fields are copied first. When an organization is present, its MSRBID, an
 * EmmaUserOrganization built by CreateEmmaUserOrganization, and the principals sorted by
 * ProcessPrincipals into per-submission-type lists are added as well. CreateEmmaUserOrganization
 * calls CreateOrganizationRoles to turn the organization's type strings into ContactType values.
 * CreateEmmaTORROTOUserData accepts a null user, but both organization methods dereference their
 * argument without a check, so callers must pass a non-null organization.
 */
using NorroRen.BusinessModel.Model;
using System;
using System.Collections.Generic;

namespace NorroRen.Business.DataAccess.Authentication
{
    public class EmmaTORROTOUserDataMapper
    {

        /// <summary>
        /// These are the SubmType codes that ProcessPrincipals matches. A C# string switch compares
        /// exactly and case-sensitively, so a code in another case or with extra spaces matches no
        /// case and lands in no list.
        /// </summary>
        private const string PRIMARY_SUBMISSION_TYPE = "PRIMARY";
        private const string CD_SUBMISSION_TYPE = "SECONDARY"; 
        private const string REAL_CD_SUBMISSION_TYPE = "EMMASM";
        private const string FR_SUBMISSION_TYPE = "EMMA120150";
        private const string SHORT_SUBMISSION_TYPE = "ARS";
        private const string VOS_SUBMISSION_TYPE = "VOLOSARD";
        private const string PRESALE_SUBMISSION_TYPE = "VOLPSALE";
        private const string G45_SUBMISSION_TYPE = "G45";
        private const string IPM_SUBMISSION_TYPE = "IPMAGENT";


        /// <summary>
        /// Converts the GatewayClient.User2 object to the EmmaTORROTOUserData object.
        /// </summary>
        /// <param name="user">The TORROTO user</param>
        /// <returns>The EmmaTORROTOUserData to be used for site permissions etc</returns>
        public static EmmaTORROTOUserData CreateEmmaTORROTOUserData(GatewayWS2Proxy.User2 user)
        {
            // A null user still yields a non-null object with no gateway data copied into it, so
            // callers never have to check the return for null.
            EmmaTORROTOUserData emmaTORROTOUserData = new EmmaTORROTOUserData();

            if (user != null)
            {
                emmaTORROTOUserData.UserId = user.UserId;
                emmaTORROTOUserData.Rights = user.Rights;
                emmaTORROTOUserData.UserName = new UserName(user.UserFirstName, user.UserMiddleName, user.UserLastName);
                emmaTORROTOUserData.Address = new Address(user.Address1, user.Address2, user.City, user.State, user.Country, user.ZipCode);
                emmaTORROTOUserData.Phone = new Phone(user.PhoneAreaCode, user.PhonePrefix, user.PhoneSuffix, user.PhoneExtension);
                // Fax uses the three-argument Phone constructor, so unlike Phone above no
                // extension is carried over.
                emmaTORROTOUserData.Fax = new Phone(user.FaxAreaCode, user.FaxPrefix, user.FaxSuffix);
                emmaTORROTOUserData.EmailAddress = user.EmailAddress;
                emmaTORROTOUserData.Title = user.Title;

                // Without an organization the TorrotoId stays unset and no principals are read,
                // but Organization is still a non-null empty instance.
                if (user.Organization != null)
                {
                    // The same MSRBID also becomes the organization's own TorrotoId inside
                    // CreateEmmaUserOrganization, so the user and its organization carry one
                    // identical value.
                    emmaTORROTOUserData.TorrotoId = user.Organization.MSRBID;
                    emmaTORROTOUserData.Organization = EmmaTORROTOUserDataMapper.CreateEmmaUserOrganization(user.Organization);
                    // Principals are read only after TorrotoId and Organization are set, and only
                    // when the organization is present, because ProcessPrincipals reads
                    // user.Organization without a null check.
                    ProcessPrincipals(user, emmaTORROTOUserData);

                }
                else
                {
                    emmaTORROTOUserData.Organization = new EmmaUserOrganization();
                }
            }

            return emmaTORROTOUserData;
        }

        /// <summary>
        /// Sorts each principal into a single list chosen by its SubmType. A principal that appears
        /// twice is added twice. A principal whose SubmType matches none of the cases, including a
        /// null SubmType, is skipped without error. A null Principals collection adds nothing.
        /// </summary>
        private static void ProcessPrincipals(GatewayWS2Proxy.User2 user, EmmaTORROTOUserData emmaTORROTOUserData)
        {
            if (user.Organization.Principals != null)
            {
                foreach (GatewayWS2Proxy.OrganizationA2 principal in user.Organization.Principals)
                {
                    switch (principal.SubmType)
                    {
                        case PRIMARY_SUBMISSION_TYPE:

                            emmaTORROTOUserData.AssignedPrimarySubmissionPrincipals.Add(
                                new SubmissionPrincipal(principal.OrgName, principal.MSRBID, principal.SubmType, principal.MergedTorrotoIds));

                            break;

                        // Both codes share the CD list. Each SubmissionPrincipal keeps its own
                        // SubmType, so entries from the two codes can still be told apart later.
                        case CD_SUBMISSION_TYPE:
                        case REAL_CD_SUBMISSION_TYPE:
                            emmaTORROTOUserData.AssignedCDSubmissionPrincipals.Add(
                                new SubmissionPrincipal(principal.OrgName, principal.MSRBID, principal.SubmType, principal.MergedTorrotoIds));

                            break;

                        case IPM_SUBMISSION_TYPE:
                            emmaTORROTOUserData.AssignedIPMSubmissionPrincipals.Add(
                                new SubmissionPrincipal(principal.OrgName, principal.MSRBID, principal.SubmType, principal.MergedTorrotoIds));

                            break;

                        case FR_SUBMISSION_TYPE:
                            emmaTORROTOUserData.AssignedFRSubmissionPrincipals.Add(
                                new SubmissionPrincipal(principal.OrgName, principal.MSRBID, principal.SubmType, principal.MergedTorrotoIds));

                            break;

                        case SHORT_SUBMISSION_TYPE:
                            emmaTORROTOUserData.AssignedSHORTSubmissionPrincipals.Add(
                                new SubmissionPrincipal(principal.OrgName, principal.MSRBID, principal.SubmType, principal.MergedTorrotoIds));

                            break;

                        case VOS_SUBMISSION_TYPE:
                            emmaTORROTOUserData.AssignedVOSSubmissionPrincipals.Add(
                               new SubmissionPrincipal(principal.OrgName, principal.MSRBID, principal.SubmType, principal.MergedTorrotoIds));

                            break;

                        case PRESALE_SUBMISSION_TYPE:
                            emmaTORROTOUserData.AssignedPreSaleSubmissionPrincipals.Add(
                                new SubmissionPrincipal(principal.OrgName, principal.MSRBID, principal.SubmType, principal.MergedTorrotoIds));

                            break;

                        case G45_SUBMISSION_TYPE:
                            emmaTORROTOUserData.AssignedG45SubmissionPrincipals.Add(
                               new SubmissionPrincipal(principal.OrgName, principal.MSRBID, principal.SubmType, principal.MergedTorrotoIds));

                            break;

                    }
                }
            }
        }

        /// <summary>
        /// Converts the GatewayWS.Organization object to the EmmaUserOrganization
        /// </summary>
        /// <param name="org">The GatewayClient.Organization object which must not be null</param>
        /// <returns>The EmmaUserOrganization object, based on the input organization</returns>
        public static EmmaUserOrganization CreateEmmaUserOrganization(GatewayWS2Proxy.Organization2 org)
        {
            // The address gets only Address1, City, State and ZipCode; Address2 and Country, which
            // the user mapping does copy, stay unset here. MergedTorrotoIds is copied into a new
            // list, so later changes to the source do not reach this object, and a null source
            // becomes an empty list rather than null.
            return new EmmaUserOrganization
            {
                TorrotoId = org.MSRBID,
                Name = org.OrgName,
                Address = new Address
                    {
                        Address1 = org.Address1,
                        City = org.City,
                        State = org.State,
                        ZipCode = org.ZipCode
                    },
                Phone = new Phone
                    {
                        PhoneAreaCode = org.PhoneAreaCode,
                        PhonePrefix = org.PhonePrefix,
                        PhoneSuffix = org.PhoneSuffix,
                        PhoneExtension = org.PhoneExtension
                    },
                MergedTorrotoIds = org.MergedTorrotoIds != null ? new List<string>(org.MergedTorrotoIds) : new List<string>(),
                OrganizationRoles = CreateOrganizationRoles(org)
            };
        }

        /// <summary>
        /// Converts the GatewayWS.Organization object to the List<ContactType>
        /// </summary>
        /// <param name="org">The GatewayClient.Organization object which must not be null</param>
        /// <returns>The List<ContactType> object, based on the input organization</returns>
        public static List<ContactType> CreateOrganizationRoles(GatewayWS2Proxy.Organization2 org)
        {
            // Each string in org.Type is looked up through ContactTypeMapper. A null Type gives an
            // empty list, strings that map to no value are dropped, and repeated strings that do
            // map are added each time. For example, three strings of which two are recognised give
            // a list of two roles.
            List<ContactType> organizationRoles = new List<ContactType>();
            if (org.Type != null)
            {
                foreach (string type in org.Type)
                {
                    ContactType? contactType = ContactTypeMapper.GetEnumFromStringValue(type);
                    if (contactType.HasValue)
                    {
                        organizationRoles.Add(contactType.Value);
                    }
                }
            }

            return organizationRoles;
     }
  }
}

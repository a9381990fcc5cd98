/*
 * Looks up organization names and confirmation statuses for IDs through the gateway user DAO,
 * either for a single ID or in bulk. In bulk, callers pass a list plus delegates that read each
 * item's ID and write the result back. The bulk methods drop empty IDs, de-duplicate the rest and
 * make one DAO call. They then match each item by ID. Failures are logged to the "Exception"
 * logger and replaced with a fallback: "(Unavailable)" for names and false for statuses.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.Business.DataAccess.GatewayWS2Proxy;
using log4net;

namespace NorroRen.Business.Domain
{
    public class GatewayDataMerger : IGatewayDataMerger
    {
        private readonly IGatewayUserDAO _gatewayUserDao;

        /// <summary>
        /// The DAO is the only source of names and statuses; nothing is cached between calls.
        /// </summary>
        public GatewayDataMerger(IGatewayUserDAO gatewayUserDao)
        {
            _gatewayUserDao = gatewayUserDao;
        }

        [ExcludeFromCodeCoverage]
        public GatewayDataMerger()
            : this(new GatewayUserDAO())
        {
        }

        /// <summary>
        /// Returns an empty string for an empty ID or when the DAO finds nothing, and
        /// "(Unavailable)" when the lookup throws. The name is taken from the first returned entry
        /// without comparing its ID.
        /// </summary>
        public string GetOrganizationName(string torrotoId)
        {
            try
            {
                if (string.IsNullOrEmpty(torrotoId))
                {
                    return string.Empty;
                }

                var nameList = _gatewayUserDao.GetMultipleOrgNames(new List<string>() { torrotoId });

                if (nameList.Count > 0)
                {
                    return nameList[0].OrganizationName;
                }

                return string.Empty;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger("Exception").Error("GatewayDataMerger.GetOrganizationName", ex);

                return "(Unavailable)";
            }
        }

        /// <summary>
        /// Example: items with IDs "7", "7" and "" give the ID list ["7"], and only that ID is
        /// looked up. If "7" maps to a non-empty name, both matching items get it, and the "" item
        /// gets "(Missing TORROTO ID)". If the DAO returned nothing, the "7" items would get
        /// "TORROTO ID 7".
        /// </summary>
        public void MergeOrganizationName<T>(List<T> data, Func<T, string> getTorrotoId, Action<T, string> setOrgName)
        {
            try
            {
                // An empty list returns at once, so no DAO call is made.
                if (data.Count == 0)
                {
                    return;
                }

                var torrotoIdList = data.Select(i => getTorrotoId(i)).Where(id => !string.IsNullOrEmpty(id)).Distinct().ToList();
                List<OrgName> nameList;
                // When every ID is empty, the DAO is skipped and every item falls through to
                // "(Missing TORROTO ID)".
                if (torrotoIdList.Count > 0)
                {
                    nameList = _gatewayUserDao.GetMultipleOrgNames(torrotoIdList);
                }
                else
                {
                    nameList = new List<OrgName>();
                }

                data.ForEach(item =>
                {
                    // Linear scan for each item, where the first entry with an equal ID wins.
                    // getTorrotoId is called again for each comparison, so it must give the same
                    // ID each time.
                    var matchedItem = nameList.FirstOrDefault(nl => nl.TorrotoId == getTorrotoId(item));
                    // A gateway entry with an empty name counts as no match, so the ID is shown
                    // instead. For example, ID "123" becomes "TORROTO ID 123".
                    if (matchedItem != null && !string.IsNullOrEmpty(matchedItem.OrganizationName)) //gateway username may not be setup when user was removed from gateway
                    {
                        setOrgName(item, matchedItem.OrganizationName);
                    }
                    else
                    {
                        var torrotoId = getTorrotoId(item);
                        if (string.IsNullOrEmpty(torrotoId))
                        {
                            setOrgName(item, "(Missing TORROTO ID)");
                        }
                        else
                        {
                            setOrgName(item, "TORROTO ID " + torrotoId);
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                LogManager.GetLogger("Exception").Error("GatewayDataMerger.MergeOrganizationName", ex);

                // Every item is overwritten, including items already given a real name before the
                // failure.
                data.ForEach(item => setOrgName(item, "(Unavailable)"));
            }
        }

        /// <summary>
        /// Like GetOrganizationName, it reads the first returned entry and does not compare that
        /// entry's ID. An empty ID returns false without a DAO call.
        /// </summary>
        public bool GetConfirmationStatus(string torrotoId)
        {
            try
            {
                if (string.IsNullOrEmpty(torrotoId))
                {
                    return false;
                }

                var nameList = _gatewayUserDao.GetMultipleOrgConfirmationStatuses(new List<string>() { torrotoId });

                if (nameList.Count > 0)
                {
                    return nameList[0].ConfirmationStatus;
                }

                return false;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger("Exception").Error("GatewayDataMerger.GetConfirmationStatus", ex);

                // A failed lookup confirms nothing, as for unknown IDs.
                return false;
            }
        }

        /// <summary>
        /// Same flow as MergeOrganizationName, but any item whose ID is empty or unmatched simply
        /// gets false, with no placeholder text.
        /// </summary>
        public void MergeConfirmationStatus<T>(List<T> data, Func<T, string> getTorrotoId, Action<T, bool> setOrgConfirmationStatus)
        {
            try
            {
                if (data.Count == 0)
                {
                    return;
                }

                var torrotoIdList = data.Select(i => getTorrotoId(i)).Where(id => !string.IsNullOrEmpty(id)).Distinct().ToList();
                List<OrgConfirmationStatus> nameList;
                if (torrotoIdList.Count > 0)
                {
                    nameList = _gatewayUserDao.GetMultipleOrgConfirmationStatuses(torrotoIdList);
                }
                else
                {
                    nameList = new List<OrgConfirmationStatus>();
                }

                data.ForEach(item =>
                {
                    var matchedItem = nameList.FirstOrDefault(nl => nl.TorrotoId == getTorrotoId(item));
                    setOrgConfirmationStatus(item, matchedItem != null ? matchedItem.ConfirmationStatus : false);
                });
            }
            catch (Exception ex)
            {
                LogManager.GetLogger("Exception").Error("GatewayDataMerger.MergeConfirmationStatus", ex);

                // As in GetConfirmationStatus, a failure marks every item as unconfirmed.
                data.ForEach(item => setOrgConfirmationStatus(item, false));
            }
        }
    }
}

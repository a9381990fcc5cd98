/*
 * Declares add, list and delete operations for 529 plan alerts. The plain add and delete report a
 * row id through an out parameter, while the _Transactional variants return none.
 */
using System;
using System.Collections.Generic;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.DAO
{
    public interface IAlert529RegistrationDAO
    {
        void Add529PlanAlert(AlertRegistration alert, string updateUser, DateTime updateDateTime, out string uniqueRowId);
        List<AlertRegistration> Get529PlanAlerts(string userAccountId);
        void Delete529PlanAlert(string userAccountId, string issueId, out string uniqueRowId);

        void Add529PlanAlert_Transactional(AlertRegistration alert, string updateUser, DateTime updateDateTime);

        void Delete529PlanAlert_Transactional(string userAccountId, string issueId, string updateUser,
            DateTime updateDateTime);
    }
}

/*
 * Declares saving one user feedback entry and reading the list of feedback roles.
 */
using NorroRen.BusinessModel.Model;
using System.Collections.Generic;

namespace NorroRen.Business.DataAccess.DAO
{
    public interface IUserFeedBackDAO
    {
        void SaveFeedBack(UserFeedBack userFeedBack);
        List<UserFeedbackRole> GetUserFeedBackRoles();
    }
}

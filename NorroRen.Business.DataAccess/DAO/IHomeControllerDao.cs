/*
 * Declares a single parameterless read returning all jumbotron models.
 */
using NorroRen.BusinessModel.Model;
using System.Collections.Generic;

namespace NorroRen.Business.DataAccess.DAO
{
    public interface IHomeControllerDao
    {
        List<JumbotronModel> GetJumbotronValues();
    }
}

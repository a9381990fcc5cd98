/*
 * Provides state lists: the Emma list as strings, plus MFS and formal-name lists as State objects.
 */
using System.Collections.Generic;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.DAO
{
    public interface IStateDao
    {
        List<string> GetEmmaStateList();
        List<State> GetMfsStateList();
        List<State> GetFormalNameStateList();
    }
}

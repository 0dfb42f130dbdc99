using System.Collections.Generic;
using ZalsaRen.AlrodorGo.Entities;

namespace ZalsaRen.AlrodorGo.DataAccess.Repositories
{
    /// <summary>
    /// Lawyer Repository class
    /// </summary>
    public class LawyerRepository
    {
        /// <param name="searchTerm">A string used as the filter.</param>        
        public List<LawyerEntity> GetLawyerData(string searchTerm)
        {         
            return null;
        }

    }
}

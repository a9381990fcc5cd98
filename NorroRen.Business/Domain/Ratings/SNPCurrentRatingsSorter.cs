/*
 * Returns a new list of the ratings ordered by ascending Priority, leaving the input unchanged;
 * equal priorities keep their input order.
 */
using System.Collections.Generic;
using System.Linq;
using NorroRen.BusinessModel.Model.Ratings;

namespace NorroRen.Business.Domain.Ratings
{
    public class SNPCurrentRatingsSorter
    {
        public static List<SNPSecurityRating> Sort(List<SNPSecurityRating> ratings)
        {
            return ratings.OrderBy(r => r.Priority).ToList();
        }
    }
}

using System.Collections.Generic;
using System.Linq;

namespace SalesAcademy.Models.SalesAcademy
{
    /// <summary>
    /// Splits session tries into the ones still to play (active, locked) and the played ones (played, in evaluation).
    /// </summary>
    public class SplittedSalesSessionTries
    {
        public List<SalesSessionTry> ToPlaySalesSessionTries { get; }
        public List<SalesSessionTry> PlayedSalesSessionTries { get; }

        public SplittedSalesSessionTries(IList<SalesSessionTry> salesSessionTries)
        {
            var tries = salesSessionTries ?? new List<SalesSessionTry>();
            PlayedSalesSessionTries = tries.Where(t => t.State == SalesSessionTryState.PLAYED || t.State == SalesSessionTryState.EVALUATION).ToList();
            ToPlaySalesSessionTries = tries.Except(PlayedSalesSessionTries).ToList();
        }
    }
}

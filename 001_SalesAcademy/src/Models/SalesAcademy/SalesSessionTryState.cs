/*
 * States a session try can be in: locked, played, evaluation or active.
 */
using Xamarin.Forms;

namespace SalesAcademy.Models.SalesAcademy
{
    public enum SalesSessionTryState
    {
        LOCKED,
        PLAYED,
        EVALUATION,
        ACTIVE
    }
}

/*
 * Declares an empty public class whose only member is a parameterless constructor.
 */
namespace SalesAcademy.Localize
{
    public class TranslateAssemblyType
    {
        public TranslateAssemblyType()
        {
        }
    }
}

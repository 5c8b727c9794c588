/*
 * A BaseBehaviour subclass that adds no members of its own.
 */
namespace EvroVio.UI
{
    public class UiMediator : BaseBehaviour
    {
    }
}

/*
 * Supplies a default selection of save content kinds.
 */
namespace Quanotra.Banking.Model.Save.Factories
{
    public interface ISaveContentFactory
    {
        ISaveContent CreateDefault();
    }
}

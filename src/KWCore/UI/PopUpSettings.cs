/*
 * A pop-up type with no behaviour beyond PopUpBase's Close.
 */
namespace KWCore.UI
{
    public class PopUpSettings : PopUpBase
    {
    }
}

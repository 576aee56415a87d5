// Stand-in for the Revit API's worksharing checks: a stand-in document is never workshared, so every element is
// free to edit (no owner).
namespace Autodesk.Revit.DB
{
    public enum CheckoutStatus
    {
        OwnedByCurrentUser,
        OwnedByOtherUser,
        NotOwned
    }

    public static class WorksharingUtils
    {
        public static CheckoutStatus GetCheckoutStatus(Document document, ElementId elementId) => CheckoutStatus.NotOwned;
    }
}

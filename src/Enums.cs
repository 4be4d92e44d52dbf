/*
 * Visibility states: a forum is open or hidden, a post approved or hidden.
 */
namespace Telerik.Forums
{
    public enum ForumStatus
    {
        Open,
        Hidden
    }

    public enum PostStatus
    {
        Approved,
        Hidden
    }
}

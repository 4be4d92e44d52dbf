using System;
using System.Collections;

namespace Telerik.Forums.Data
{
    /// <summary>
    /// A forum category as the forum module sees it.
    /// </summary>
    public interface ICategory
    {
        Guid ID { get; }
        IList Forums { get; }
    }

    /// <summary>
    /// A forum as the forum module sees it.
    /// </summary>
    public interface IForum
    {
        Guid ID { get; }
        ICategory Category { get; set; }
        IList Posts { get; }
    }

    /// <summary>
    /// A post as the forum module sees it: a thread's root or a reply.
    /// </summary>
    public interface IPost
    {
        Guid ID { get; }
        IPost Parent { get; set; }
        IPost Thread { get; set; }
        IForum ForumID { get; set; }
    }
}

/*
 * Declares the abstract data back end of the forum module on top of ProviderBase, which supplies
 * Name, Description and Initialize. Most operations come in overloads that take either an object
 * or its Guid ID. Listing methods return a non-generic IList, so callers cast each item, as the
 * example does for categories, forums and posts. Objects are made by a Create method and stored
 * with the matching Save method. Variables are string name and value pairs, read and written by
 * name.
 */
using System;
using System.Collections;
using System.Configuration.Provider;
using Telerik.Forums.Data;

namespace Telerik.Forums
{
    /// <summary>
    /// The data back end of the forum module: a provider that creates, saves, finds and deletes
    /// categories, forums, posts and variables. The module creates it by name from its
    /// configuration.
    /// </summary>
    public abstract class ForumProvider : ProviderBase
    {
        /// <summary>
        /// The application this provider's data belongs to; it is abstract, so each implementation
        /// supplies it.
        /// </summary>
        public abstract string Application { get; }

        public abstract void SetVariable(string name, string value);
        public abstract void SetVariable(string name, string value, bool global);
        public abstract string GetVariable(string name);
        public abstract string GetVariable(string name, bool global);
        public abstract IForum CreateForum();
        public abstract IForum CreateForum(ICategory category, string name, bool denyAnonymous, bool moderatePosts, ForumStatus status);
        public abstract IForum CreateForum(Guid categoryID, string name, bool denyAnonymous, bool moderatePosts, ForumStatus status);
        public abstract void SaveForum(IForum forum);
        public abstract void DeleteForum(Guid forumID);
        public abstract void DeleteForum(IForum forum);
        public abstract IForum GetForum(Guid forumID);
        public abstract IList GetForums(bool excludeHidden);
        public abstract IList GetForums(ICategory category, bool excludeHidden);
        public abstract IList GetForums(Guid[] ids, bool excludeHidden);
        public abstract IList GetForums(Guid categoryID, bool excludeHidden);
        public abstract IList GetForumsUncategorized(bool excludeHidden);
        /// <summary>
        /// start and max page through the recent forums; GetRecentPosts takes the same pair.
        /// </summary>
        public abstract IList GetRecentForums(int start, int max);
        public abstract IPost CreatePost();
        public abstract IPost CreatePost(Guid parentID);
        public abstract IPost CreatePost(IPost parent);
        public abstract void SavePost(IPost post);
        public abstract void DeletePost(Guid postID);
        public abstract void DeletePost(IPost post);
        public abstract IPost GetPost(Guid postID);
        /// <summary>
        /// Lists the posts of a thread by its ID, with flags for order and for visible posts only,
        /// unlike GetPosts(IPost), which takes the parent object and no flags.
        /// </summary>
        public abstract IList GetPosts(Guid parentThreadID, bool descending, bool visibleOnly);
        public abstract IList GetPostsByAuthor(string authorName);
        public abstract IList GetPosts(IPost parent);
        public abstract IList GetForumPosts(IForum parentForum);
        public abstract IList GetForumPosts(Guid parentForumID);
        public abstract IList GetRecentPosts(int start, int max);
        public abstract IList GetForumThreads(IForum parentForum, bool excludeHidden);
        public abstract IList GetForumThreads(Guid parentForumID, bool excludeHidden);
        public abstract ICategory CreateCategory();
        public abstract ICategory CreateCategory(string name);
        public abstract void SaveCategory(ICategory category);
        public abstract void DeleteCategory(Guid categoryID);
        public abstract void DeleteCategory(ICategory category);
        public abstract ICategory GetCategory(Guid categoryID);
        public abstract IList GetCategories();
        public abstract IList GetCategories(string sortExpr);
        /// <summary>
        /// params lets a caller pass the IDs one by one or as an array.
        /// </summary>
        public abstract IList GetCategoriesByIds(params Guid[] ids);
    }
}

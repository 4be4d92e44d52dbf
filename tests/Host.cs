/*
 * Test helpers that start a DefaultProvider with a connection-string name and application name and
 * register it in ForumManager.Providers. They then save forums and posts through that provider,
 * with creation times counted in minutes from T0. Names turns returned lists into plain strings so
 * tests can compare them with arrays.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Resources;
using Telerik.Forums;
using Telerik.Forums.Data;
using Xunit;

// The mapper's default provider and ForumManager.Providers are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts providers as the forum module does, and saves the items that the tests need. Each
    /// test class gives its own database name, made unique for each test.
    /// </summary>
    internal static class Host
    {
        public static readonly DateTime T0 = new DateTime(2026, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static string Database(string prefix)
        {
            return prefix + Guid.NewGuid();
        }

        public static NameValueCollection Config(string database, string application)
        {
            NameValueCollection config = new NameValueCollection();
            config.Add("connectionStringName", database);
            config.Add("applicationName", application);
            return config;
        }

        public static DefaultProvider Start(string database, string application = "/app", string name = null)
        {
            DefaultProvider provider = new DefaultProvider();
            // When no name is given, the provider name is the database plus the application, so
            // "Forums1a2b" with "/app" becomes "Forums1a2b/app".
            provider.Initialize(name ?? database + application, Config(database, application));
            ForumManager.Providers.Add(provider);
            return provider;
        }

        public static string Message(string name)
        {
            // ResourceManager.GetString returns null for a resource name that is missing.
            return new ResourceManager("Telerik.Forums.Data.Resources.Messages", typeof(DefaultProvider).Assembly).GetString(name);
        }

        public static Forum SaveForum(this DefaultProvider provider, string name, int minute, ICategory category = null, ForumStatus status = ForumStatus.Open)
        {
            // Whichever overload creates the forum, the given name and status are assigned
            // afterwards.
            Forum forum = (Forum)(category == null ? provider.CreateForum() : provider.CreateForum(category, name, false, false, status));
            forum.Name = name;
            forum.Status = status;
            // Minute 5 gives T0 plus five minutes, so every saved item gets a fixed creation time
            // that tests can compare.
            forum.DateCreated = T0.AddMinutes(minute);
            provider.SaveForum(forum);
            return forum;
        }

        /// <summary>A thread's root when parent is null, else a reply in the parent's thread.</summary>
        public static Post SavePost(this DefaultProvider provider, Forum forum, Post parent, string title, int minute, PostStatus status = PostStatus.Approved)
        {
            Post post = (Post)(parent == null ? provider.CreatePost() : provider.CreatePost(parent));
            post.ForumID = forum;
            // Thread always points at the root. A reply to the root gets the root, because the
            // root's Thread is null. A reply to that reply inherits the same root from its parent.
            post.Thread = parent == null ? null : parent.Thread ?? parent;
            post.Title = title;
            post.Owner = "ann";
            post.Status = status;
            post.DateCreated = T0.AddMinutes(minute);
            provider.SavePost(post);
            return post;
        }

        public static string[] Names(IList items)
        {
            // Each item must be a Post, Forum or Category; anything else fails the Category cast.
            return items.Cast<object>().Select(item => item is Post ? ((Post)item).Title : item is Forum ? ((Forum)item).Name : ((Category)item).Name).ToArray();
        }
    }
}

/*
 * Sets up one forum provider the way the forum module would and then drives it through a small
 * round trip. The provider is created from an assembly-qualified type name, initialized with a
 * connection string name and an application name, and registered in ForumManager.Providers. A
 * category, a forum in it, a thread and a reply to that thread are then created and saved, each
 * one saved before the next one that refers to it is made. Finally the stored items are listed
 * back to the console.
 */
using System;
using System.Collections.Specialized;
using Telerik.Forums;
using Telerik.Forums.Data;

namespace Example
{
    /// <summary>
    /// Does the forum module's part as the host of the provider: creates the provider by its type
    /// name, initializes it with its configuration, adds it to ForumManager.Providers and uses it
    /// once.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            NameValueCollection config = new NameValueCollection();
            config.Add("connectionStringName", "ForumsConnection");
            config.Add("applicationName", "/example");
            // Passing true makes Type.GetType throw when the type or its assembly can't be found,
            // instead of returning null; the cast throws if the type isn't a ForumProvider.
            ForumProvider provider = (ForumProvider)Activator.CreateInstance(Type.GetType("Telerik.Forums.Data.DefaultProvider, Forums.Data", true));
            // Initialize sets the Name that ProviderCollection uses as its key, so it has to run
            // before the Add below.
            provider.Initialize("ForumsProvider", config);
            ForumManager.Providers.Add(provider);

            Category category = (Category)provider.CreateCategory("General");
            category.Description = "Talk about anything";
            provider.SaveCategory(category);

            Forum forum = (Forum)provider.CreateForum(category, "Announcements", false, false, ForumStatus.Open);
            forum.DateCreated = DateTime.UtcNow;
            provider.SaveForum(forum);

            Post thread = (Post)provider.CreatePost();
            thread.ForumID = forum;
            thread.Title = "Welcome";
            thread.Owner = "admin";
            thread.DateCreated = DateTime.UtcNow;
            provider.SavePost(thread);

            Post reply = (Post)provider.CreatePost(thread);
            reply.ForumID = forum;
            reply.Thread = thread;
            reply.Title = "Re: Welcome";
            reply.Owner = "guest";
            reply.DateCreated = DateTime.UtcNow;
            provider.SavePost(reply);

            Console.WriteLine("Provider {0} ({1}) for application {2}", provider.Name, provider.Description, provider.Application);
            foreach (Category item in provider.GetCategories())
                Console.WriteLine("Category: {0}, {1} forum(s)", item.Name, item.ForumsCount);
            foreach (Forum item in provider.GetForums(false))
                Console.WriteLine("Forum: {0} in {1}, {2} post(s) in {3} thread(s)", item.Name, item.Category.Name, item.PostsCount, item.ThreadsCount);
            foreach (Post item in provider.GetForumThreads(forum, false))
                Console.WriteLine("Thread: {0} by {1}, {2} post(s)", item.Title, item.Owner, item.ChildPostsCount);
            foreach (Post item in provider.GetPosts(thread))
                Console.WriteLine("Reply: {0} by {1} to {2}", item.Title, item.Owner, item.Parent.Title);
        }
    }
}

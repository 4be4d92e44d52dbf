using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using Nolics.ORMapper.Base;
using Nolics.ORMapper.Q;

using Telerik;
using Telerik.Forums;
using Telerik.Forums.Data.Resources;
using Telerik.DataAccess;

namespace Telerik.Forums.Data
{
    public class DefaultProvider : ForumProvider, IEventExecute
    {
        #region [ Members ]

        private string app;
        private OdbDataProvider odbProvider;

        #endregion

        #region [ Properties ]

        public override string Application
        {
            get { return this.app; }
        }

        #endregion

        #region [ Methods ]

        #region [ Utility ]

        public override void SetVariable(string name, string value)
        {
            this.SetVariable(name, value, false);
        }

        /// <summary>
        /// A global variable is stored under application "_", which is shared across applications.
        /// Otherwise it is stored under this provider's application. Application and Name together
        /// form the primary key.
        /// </summary>
        public override void SetVariable(string name, string value, bool global)
        {
            Transaction transaction= new Transaction();
            Variable variable = new Variable();
            variable.Application = global ? "_" : this.app;
            variable.Name = name;
            Variable loaded = (Variable)OdbClass.LoadByPrimaryKey(variable, odbProvider, ObDataCache.Current);
            // If no row exists, the new object is created in the transaction. If a row exists, the
            // loaded row is joined so the assignment below becomes an update.
            if (loaded == null)
            {
                transaction.Create(loaded = variable, odbProvider);
            }
            else
            {
                transaction.Join(loaded);
            }
            // The value is assigned after Create or Join so the transaction tracks the change
            // before Commit.
            loaded.Value = value;
            transaction.Commit();
        }

        public override string GetVariable(string name)
        {
            return this.GetVariable(name, false);
        }

        /// <summary>
        /// A missing variable returns an empty string, so callers cannot tell an unset variable
        /// from one set to empty.
        /// </summary>
        public override string GetVariable(string name, bool global)
        {
            Variable variable = new Variable();
            variable.Application = global ? "_" : this.app;
            variable.Name = name;
            if ((variable = (Variable)OdbClass.LoadByPrimaryKey(variable, odbProvider, ObDataCache.Current)) != null)
                return variable.Value;
            return string.Empty;
        }

        #endregion

        #region [ Forums ]

        /// <summary>
        /// Creates instance for the Data Layer forum class.
        /// </summary>
        /// <returns>A forum.</returns>
        public override IForum CreateForum()
        {
            // Guid.Empty is used as the category ID, so a forum made here has no category until
            // one is assigned.
            return this.CreateForum(Guid.Empty, string.Empty, false, false, ForumStatus.Open);
        }

        /// <summary>
        /// Creates instance for the Data Layer forum class.
        /// </summary>
        /// <param name="category">Category that will hold the forum's record in the database.</param>
        /// <param name="name">Name of the forum.</param>
        /// <param name="denyAnonymous">Pass true to deny anonymous access.</param>
        /// <param name="moderatePosts">Pass true to moderate posts.</param>
        /// <param name="status">The forums initial status.</param>
        /// <returns>A forum.</returns>
        public override IForum CreateForum(ICategory category, string name, bool denyAnonymous, bool moderatePosts, ForumStatus status)
        {
            // A null category is reported as InvalidCastException rather than
            // ArgumentNullException.
            if (category == null)
                throw new InvalidCastException();
            return this.CreateForum(category.ID, name, denyAnonymous, moderatePosts, status);
        }


        /// <summary>
        /// Creates instance for the Data Layer forum class.
        /// </summary>
        /// <param name="categoryID">The id of the category that will hold the forum's record in the database.</param>
        /// <param name="name">Name of the forum.</param>
        /// <param name="denyAnonymous">Pass true to deny anonymous access.</param>
        /// <param name="moderatePosts">Pass true to moderate posts.</param>
        /// <param name="status">The forums initial status.</param>
        /// <returns>A forum.</returns>
		public override IForum CreateForum(System.Guid categoryID, string name, bool denyAnonymous, bool moderatePosts, ForumStatus status)
        {
            Forum forum = new Forum();
            forum.Application = this.Application;
            forum.Name = name;
            forum.DenyAnonymous = denyAnonymous;
            forum.ModeratePosts = moderatePosts;
            forum.Status = status;
            forum.CategoryID = categoryID;
            return forum;
        }

        /// <summary>
        /// Saves a forum using the specified Data Layer provider.
        /// </summary>
        /// <param name="forum">Forum DataLayer object to be saved.</param>
        public override void SaveForum(IForum forum)
        {
            if (forum == null)
                throw new ArgumentNullException("forum");
            IOdbClass odbClass = forum as IOdbClass;
            if (odbClass == null)
                throw new NotSupportedException(string.Format(Messages.NotSupportedType, forum.GetType().Name));
            // A new object has no provider yet. An object that was already saved must belong to
            // this provider's connection, or it would be committed through another database.
            if (odbClass.CurrentState != OdbObjectStates.New && odbClass.Provider != this.odbProvider)
                throw new InvalidOperationException(Messages.ItemBelongsToOtherProvider);
            // An object that is already enrolled in a transaction is committed through that
            // transaction, together with any other work it holds. Create or Join is only needed
            // for an object that is not enrolled.
            Transaction transaction = odbClass.CurrentTransaction;
            if (transaction == null)
            {
                transaction = new Transaction();
                if (odbClass.CurrentState == OdbObjectStates.New)
                    transaction.Create(odbClass, this.odbProvider);
                else
                    transaction.Join(odbClass);
            }
            transaction.Commit();
        }

        /// <summary>
        /// Deletes a forum from the database.
        /// </summary>
        /// <param name="forumID">ID of the forum to be deleted.</param>
        public override void DeleteForum(System.Guid forumID)
        {
            // A missing or empty ID makes GetForum return null, which makes the overload below
            // throw ArgumentNullException.
            this.DeleteForum(this.GetForum(forumID));
        }

        /// <summary>
        /// Deletes a forum from the database.
        /// </summary>
        /// <param name="forum">Forum to be deleted.</param>
        public override void DeleteForum(IForum forum)
        {
            if (forum == null)
                throw new ArgumentNullException("forum");
            IOdbClass odbClass = forum as IOdbClass;
            if (odbClass == null)
                throw new NotSupportedException(string.Format(Messages.NotSupportedType, forum.GetType().Name));
            // Deletion has no New-state exemption, so an unsaved object is checked against this
            // provider like any other.
            if (odbClass.Provider != this.odbProvider)
                throw new InvalidOperationException(Messages.ItemBelongsToOtherProvider);
            // An object with a pending transaction, such as one returned by GetForum, is deleted
            // inside that same transaction.
            Transaction transaction = odbClass.CurrentTransaction;
            if (transaction == null)
                transaction = new Transaction();
            transaction.Delete(odbClass);
            transaction.Commit();
        }

        /// <summary>
        /// Gets forum with the specified ID.
        /// </summary>
        /// <param name="forumID">ID of the requested forum instance.</param>
        /// <returns>A forum</returns>
        public override IForum GetForum(System.Guid forumID)
        {
            // An empty ID never matches a row, so the lookup is skipped and null is returned.
            if (forumID == Guid.Empty)
                return null;
            Forum forum = new Forum();
            forum.ID = forumID;
            forum.Application = this.Application;
            // The key includes the application, so a forum of another application with the same ID
            // is not found.
            forum = (Forum)OdbClass.LoadByPrimaryKey(forum, this.odbProvider, ObDataCache.Current);
            if (forum != null)
            {
                IOdbClass odbClass = forum;
                // A loaded forum is joined to a new transaction, so a later SaveForum or
                // DeleteForum commits changes made to it without another Join.
                if (odbClass.CurrentTransaction == null)
                    new Transaction().Join(odbClass);
            }
            return forum;
        }

        /// <summary>
        /// Gets all forums from the database.
        /// </summary>
        /// <returns>List of forum objects</returns>
        public override IList GetForums(bool excludeHidden)
        {
            Forums forums = new Forums();
            forums.Provider = this.odbProvider;
            forums.AndCondition("Application", QueryCondition.Equal, this.app);
            if (excludeHidden)
                forums.AndCondition("Status", QueryCondition.NotEqual, ForumStatus.Hidden);
            forums.OrderBy = "DateCreated";
            forums.LoadAll();
            return forums;
        }

        /// <summary>
        /// Gets all forums belonging to the given cateogryID
        /// </summary>
        /// <param name="category">Category forum instance.</param>
        /// <returns>List of forum objects.</returns>
        public override IList GetForums(ICategory category, bool excludeHidden)
        {
            return this.GetForums(category.ID, excludeHidden);
        }

		/// <summary>
		/// Gets a collection of forums based on their id.
		/// </summary>
		/// <param name="ids">IDs of the requested forums.</param>
		/// <param name="excludeHidden">Pass true to leave out hidden forums.</param>
		/// <returns>List of forum objects.</returns>
        public override IList GetForums(System.Guid[] ids, bool excludeHidden)
        {
            // A null or empty array returns an empty list instead of querying, because the ID
            // condition below needs at least one entry.
            if (ids == null || ids.Length == 0)
                return new List<IForum>();

            Forums forums = new Forums();
            forums.Provider = this.odbProvider;
            forums.AndCondition("Application", QueryCondition.Equal, this.app);
            if (excludeHidden)
                forums.AndCondition("Status", QueryCondition.NotEqual, ForumStatus.Hidden);

            // The first ID is added with AND and the rest with OR. The query builder does not group
            // conditions, so each OR branch repeats the Application and Status conditions.
            forums.AndCondition("ID", QueryCondition.Equal, ids[0]);
            for (int i = 1; i < ids.Length; i++)
            {
                forums.OrCondition("ID", QueryCondition.Equal, ids[i]);
                forums.AndCondition("Application", QueryCondition.Equal, this.app);
                if (excludeHidden)
                    forums.AndCondition("Status", QueryCondition.NotEqual, ForumStatus.Hidden);
            }

            forums.LoadAll();

            return forums;
        }

        /// <summary>
        /// Gets all forums belonging to the given cateogryID
        /// </summary>
        /// <param name="categoryID">ID of the parent category.</param>
        /// <returns>List of forum objects.</returns>
		public override IList GetForums(System.Guid categoryID, bool excludeHidden)
        {
            // An empty category ID returns null rather than an empty list. Forums without a
            // category are returned by GetForumsUncategorized.
            if (categoryID == Guid.Empty)
                return null;
            Forums forums = new Forums();
            forums.Provider = this.odbProvider;
            forums.AndCondition("CategoryID", QueryCondition.Equal, categoryID);
            forums.AndCondition("Application", QueryCondition.Equal, this.app);
			if (excludeHidden)
                forums.AndCondition("Status", QueryCondition.NotEqual, ForumStatus.Hidden);
            forums.LoadAll();
            return forums;
        }

        public override IList GetForumsUncategorized(bool excludeHidden)
        {
            Forums forums = new Forums();
            forums.Provider = this.odbProvider;
            forums.AndCondition("Application", QueryCondition.Equal, this.app);
            // Forums whose CategoryID is null in the database are the uncategorized ones.
            forums.AndCondition("CategoryID", QueryCondition.IsNull, null);
            if (excludeHidden)
                forums.AndCondition("Status", QueryCondition.NotEqual, ForumStatus.Hidden);
            forums.LoadAll();
            return forums;
        }

        /// <summary>
        /// Gets the most recently created forums.
        /// </summary>
        /// <param name="start">Start index at which the returned collection should start.</param>
        /// <param name="max">Maximum number of items per page.</param>
        /// <returns>Collection of forum instances.</returns>
        public override IList GetRecentForums(int start, int max)
        {
            Forums forums = new Forums();
            forums.Provider = this.odbProvider;
            forums.AndCondition("Application", QueryCondition.Equal, this.app);
            forums.OrderBy = "DateCreated DESC";
            // Load takes the page size first and the start index second. For example, start 20 and
            // max 10 return the 21st to 30th newest forums.
            forums.Load(max, start);
            return forums;
        }

        #endregion

        #region [ Posts ]

        /// <summary>
        /// Creates a new instance of post.
        /// </summary>
        /// <returns>A post.</returns>
        public override IPost CreatePost()
        {
            return new Post();
        }

        /// <summary>
        /// Creates a new instance of post.
        /// </summary>
        /// <param name="parentID">ID of the parent post object of the new reply.</param>
        /// <returns>A post.</returns>
        public override IPost CreatePost(System.Guid parentID)
        {
            // An empty or unknown parent ID makes GetPost return null, so the overload below
            // throws ArgumentNullException.
            return this.CreatePost(this.GetPost(parentID));
        }

        /// <summary>
        /// Creates a new instance of post.
        /// </summary>
        /// <param name="parent">The parent post object of the new reply.</param>
        /// <returns>A post.</returns>
        public override IPost CreatePost(IPost parent)
        {
            if (parent == null)
                throw new ArgumentNullException("parent");

            // Only the ORM Post type can be a parent, because Parent is typed as Post.
            if (!(parent is Post))
                throw new InvalidCastException();
            Post post = new Post();
            post.Parent = (Post)parent;
            return post;
        }

        /// <summary>
        /// Saves a post using the specified Data Layer provider.
        /// </summary>
        /// <param name="post">Post DataLayer object to be saved.</param>
        public override void SavePost(IPost post)
        {
            if (post == null)
                throw new ArgumentNullException("post");
            IOdbClass odbClass = post as IOdbClass;
            if (odbClass == null)
                throw new NotSupportedException(string.Format(Messages.NotSupportedType, post.GetType().Name));
            if (odbClass.CurrentState != OdbObjectStates.New && odbClass.Provider != this.odbProvider)
                throw new InvalidOperationException(Messages.ItemBelongsToOtherProvider);
            Transaction transaction = odbClass.CurrentTransaction;
            if (transaction == null)
            {
                transaction = new Transaction();
                if (odbClass.CurrentState == OdbObjectStates.New)
                    transaction.Create(odbClass, this.odbProvider);
                else
                    transaction.Join(odbClass);
            }
            transaction.Commit();
        }

        /// <summary>
        /// Deletes a post from the database.
        /// </summary>
        /// <param name="postID">ID of the post to be deleted.</param>
        public override void DeletePost(System.Guid postID)
        {
            this.DeletePost(this.GetPost(postID));
        }

        /// <summary>
        /// Deletes a post from the database.
        /// </summary>
        /// <param name="post">Post to be deleted.</param>
        public override void DeletePost(IPost post)
        {
            if (post == null)
                throw new ArgumentNullException("post");
            IOdbClass odbClass = post as IOdbClass;
            if (odbClass == null)
                throw new NotSupportedException(string.Format(Messages.NotSupportedType, post.GetType().Name));
            if (odbClass.Provider != this.odbProvider)
                throw new InvalidOperationException(Messages.ItemBelongsToOtherProvider);
            Transaction transaction = odbClass.CurrentTransaction;
            if (transaction == null)
                transaction = new Transaction();
            transaction.Delete(odbClass);
            transaction.Commit();
        }

        /// <summary>
        /// Gets post with the specified ID.
        /// </summary>
        /// <param name="postID">ID of the requested post instance.</param>
        /// <returns>A post instance.</returns>
        public override IPost GetPost(System.Guid postID)
        {
            if (postID == Guid.Empty)
                return null;
            Post post = new Post();
            post.ID = postID;
            post.Application = this.Application;
            post = (Post)OdbClass.LoadByPrimaryKey(post, this.odbProvider, ObDataCache.Current);
            if (post != null)
            {
                IOdbClass odbClass = post;
                if (odbClass.CurrentTransaction == null)
                    new Transaction().Join(odbClass);
            }
            return post;
        }

        /// <summary>
        /// Gets all posts from a parent thread.
        /// </summary>
        /// <param name="parentThreadID">ID of the parent thread.</param>
        /// <returns>Collection of post instances.</returns>
        public override IList GetPosts(Guid parentThreadID, bool descending, bool visibleOnly)
        {
            if (parentThreadID == Guid.Empty)
                return null;
            Posts posts = new Posts();
            posts.Provider = this.odbProvider;
            posts.AndCondition("ThreadID", QueryCondition.Equal, parentThreadID);
            posts.AndCondition("Application", QueryCondition.Equal, this.app);
            // The thread's root post has the thread's own ID, so it is excluded and only the
            // replies are returned.
            posts.AndCondition("ID", QueryCondition.NotEqual, parentThreadID);
            posts.OrderBy = descending ? "DateCreated DESC" : "DateCreated";
            // With visibleOnly, only Approved posts are kept, which also leaves out posts waiting
            // for moderation.
            if (visibleOnly)
                posts.AndCondition("Status", QueryCondition.Equal, PostStatus.Approved);
            posts.LoadAll();
            return posts;
        }

        public override IList GetPostsByAuthor(string authorName)
        {
            // An empty or null author returns null rather than an empty list.
            if (string.IsNullOrEmpty(authorName))
                return null;
            Posts posts = new Posts();
            posts.Provider = this.odbProvider;
            posts.AndCondition("Owner", QueryCondition.Equal, authorName);
            posts.AndCondition("Application", QueryCondition.Equal, this.app);
            posts.OrderBy = "DateCreated";
            posts.LoadAll();
            return posts;
        }

        /// <summary>
        /// Gets all post replies from the child collection of a parent Post.
        /// </summary>
        /// <param name="parent">Parent post to return the replies from.</param>
        /// <returns>Collection of post instances.</returns>
        public override IList GetPosts(IPost parent)
        {
            // The parent's ID is passed as a thread ID, so this returns replies only when the
            // parent is the root of its thread. A null parent throws NullReferenceException.
            return this.GetPosts(parent.ID, false, false);
        }

        public override IList GetForumPosts(IForum parentForum)
        {
            return this.GetForumPosts(parentForum.ID);
        }

        public override IList GetForumPosts(System.Guid parentForumID)
        {
            if (parentForumID == Guid.Empty)
                return null;
            Posts posts = new Posts();
            posts.Provider = this.odbProvider;
			posts.AndCondition("ParentForumID", QueryCondition.Equal, parentForumID);
            posts.AndCondition("Application", QueryCondition.Equal, this.app);
            posts.OrderBy = "DateCreated DESC";
            posts.LoadAll();
            return posts;
        }

        public override IList GetRecentPosts(int start, int max)
        {
            Posts posts = new Posts();
            posts.Provider = this.odbProvider;
            posts.AndCondition("Application", QueryCondition.Equal, this.app);
            posts.OrderBy = "DateCreated DESC";
            // Load takes the page size first and the start index second, the same as in
            // GetRecentForums.
            posts.Load(max, start);
            return posts;
        }

        /// <summary>
        /// Gets all thread posts (parent posts) from a forum.
        /// </summary>
        /// <param name="parentForum">Parent forum to return the threads from.</param>
        /// <returns>Collection of post instances.</returns>
        public override IList GetForumThreads(IForum parentForum, bool excludeHidden)
        {
            return this.GetForumThreads(parentForum.ID, excludeHidden);
        }

        /// <summary>
        /// Gets all thread posts (parent posts) from a forum.
        /// </summary>
        /// <param name="parentForumID">ID of the parent forum.</param>
        /// <returns>Collection of post instances.</returns>
        public override IList GetForumThreads(System.Guid parentForumID, bool excludeHidden)
        {
            if (parentForumID == Guid.Empty)
                return null;
            Posts posts = new Posts();
            posts.Provider = this.odbProvider;
            posts.AndCondition("ParentForumID", QueryCondition.Equal, parentForumID);
            posts.AndCondition("Application", QueryCondition.Equal, this.app);
            // Posts with no ParentID are thread roots, which makes each one a thread.
            posts.AndCondition("ParentID", QueryCondition.IsNull, null);
            if (excludeHidden)
                posts.AndCondition("Status", QueryCondition.NotEqual, PostStatus.Hidden);
            posts.OrderBy = "DateCreated DESC";
            posts.LoadAll();
            return posts;
        }

        #endregion

        #region [ Categories ]

        /// <summary>
        /// Creates instance for the Data Layer category class.
        /// </summary>
        /// <returns>A category.</returns>
        public override ICategory CreateCategory()
        {
            return this.CreateCategory(string.Empty);
        }

        public override ICategory CreateCategory(string name)
        {
            Category category = new Category();
            category.Application = this.Application;
            category.Name = name;
            return category;
        }


        /// <summary>
        /// Saves a category using the specified Data Layer provider.
        /// </summary>
        /// <param name="category">Category DataLayer object to be saved.</param>
        public override void SaveCategory(ICategory category)
        {
            if (category == null)
                throw new ArgumentNullException("category");
            IOdbClass odbClass = category as IOdbClass;
            if (odbClass == null)
                throw new NotSupportedException(string.Format(Messages.NotSupportedType, category.GetType().Name));
            if (odbClass.CurrentState != OdbObjectStates.New && odbClass.Provider != this.odbProvider)
                throw new InvalidOperationException(Messages.ItemBelongsToOtherProvider);
            Transaction transaction = odbClass.CurrentTransaction;
            if (transaction == null)
            {
                transaction = new Transaction();
                if (odbClass.CurrentState == OdbObjectStates.New)
                    transaction.Create(odbClass, this.odbProvider);
                else
                    transaction.Join(odbClass);
            }
            transaction.Commit();
        }

        /// <summary>
        /// Deletes a category from the database.
        /// </summary>
        /// <param name="categoryID">ID of the category to be deleted.</param>
        public override void DeleteCategory(System.Guid categoryID)
        {
            this.DeleteCategory(this.GetCategory(categoryID));
        }

        /// <summary>
        /// Deletes a category from the database.
        /// </summary>
        /// <param name="category">Category to be deleted.</param>
        public override void DeleteCategory(ICategory category)
        {
            if (category == null)
            {
                throw new System.ArgumentNullException("category");
            }

            IOdbClass odbClass = category as IOdbClass;
            if (odbClass == null)
                throw new NotSupportedException(string.Format(Messages.NotSupportedType, category.GetType().Name));
            if (odbClass.Provider != this.odbProvider)
                throw new InvalidOperationException(Messages.ItemBelongsToOtherProvider);
            Transaction transaction = odbClass.CurrentTransaction;
            if (transaction == null)
                transaction = new Transaction();
            transaction.Delete(odbClass);
            transaction.Commit();
        }

        /// <summary>
        /// Gets category with the specified ID.
        /// </summary>
        /// <param name="categoryID">ID of the requested category instance.</param>
        /// <returns>A category</returns>
        public override ICategory GetCategory(System.Guid categoryID)
        {
            if (categoryID == Guid.Empty)
                return null;
            Category category = new Category();
            category.ID = categoryID;
            category.Application = this.Application;
            category = (Category)OdbClass.LoadByPrimaryKey(category, this.odbProvider, ObDataCache.Current);
            if (category != null)
            {
                IOdbClass odbClass = category;
                if (odbClass.CurrentTransaction == null)
                    new Transaction().Join(odbClass);
            }
            return category;
        }

        /// <summary>
        /// Gets all categories from the database.
        /// </summary>
        /// <returns>List of category objects.</returns>
        public override IList GetCategories()
        {
            return this.GetCategories(string.Empty);
        }

        /// <summary>
        /// Gets all categories from the database sorted
        /// </summary>
        /// <param name="sortExpr">Any sort expression. Can be an empty string.</param>
        /// <returns>List of all categories of the application, sorted by the specified expression.</returns>
        public override IList GetCategories(string sortExpr)
        {
            Categories categories = new Categories();
            categories.Provider = this.odbProvider;
            // An empty sort expression leaves the order unset, so the database order applies.
            if (!string.IsNullOrEmpty(sortExpr))
                categories.OrderBy = sortExpr;
            categories.AndCondition("Application", QueryCondition.Equal, this.app);
            categories.LoadAll();
            return categories;
        }

        /// <summary>
        /// Gets the specified categories collection.
        /// </summary>
        /// <param name="ids">Array of IDs of the categories to retrieve.</param>
        /// <returns>List of the categories that were found.</returns>
		public override IList GetCategoriesByIds(params System.Guid[] ids)
        {
            // Each ID is loaded separately. Empty or unknown IDs are skipped, so the result can be
            // shorter than the input, and duplicate IDs give duplicate entries.
            List<ICategory> categories = new List<ICategory>();
            if (ids != null)
            {
                ICategory c;
                foreach (System.Guid id in ids)
                {
                    // GetCategory also joins each category it finds to its own transaction.
                    c = this.GetCategory(id);
                    if (c != null)
                    {
                        categories.Add(c);
                    }
                }
            }

            return categories;
        }

        #endregion

        #region [ Утилитни ]

        /// <summary>
        /// Re-configures the instance of the provider.
        /// </summary>
        /// <param name="name">Name of the provider instance.</param>
        /// <param name="config">Configuration array.</param>
        public override void Initialize(string name, NameValueCollection config)
        {
            // Locking the instance keeps concurrent re-initialization from interleaving app,
            // connection and upgrade state.
            lock (this)
            {
                if (string.IsNullOrEmpty(name))
                    name = "DefaultForumsProvider";
                // The description is filled in before base.Initialize receives the configuration.
                // This adds the key to the caller's collection.
                if (string.IsNullOrEmpty(config["description"]))
                    config.Add("description", Messages.DefaultProviderDescription);
                System.Security.Permissions.SecurityPermission permission;
                System.Reflection.Assembly asm;
                bool upgrade;
                string schemaVersion;

                permission = new System.Security.Permissions.SecurityPermission(System.Security.Permissions.PermissionState.Unrestricted);
                // The application name must be set before any variable is read, because it scopes
                // every query in this provider. Schema variables themselves are global and do not
                // depend on it.
                this.app = ApplicationHelper.GetApplication(config);
                asm = System.Reflection.Assembly.GetExecutingAssembly();
                // DataConnection must be initialized with this assembly before the connection is
                // set up and the schema is checked.
                DataConnection.Initialize(false, asm);

                // The ORM provider must exist before GetVariable and SetVariable below, since both
                // load and save through it.
                this.odbProvider = NolicsHelper.SetConnection(config["connectionStringName"], name);
                upgrade = false;
                // Any failure while reading or parsing the stored version, such as a missing
                // Variable table on a fresh database or a non-numeric value, is treated as needing
                // an upgrade rather than stopping initialization.
                try
                {
                    schemaVersion = this.GetVariable("SchemaVersion", true);
                    if (string.IsNullOrEmpty(schemaVersion) || int.Parse(schemaVersion) != asm.GetName().Version.Build)
                        upgrade = true;
                }
                catch
                {
                    upgrade = true;
                }
                if (upgrade)
                {
                    // Upgrading changes the schema, so it runs only when the code holds
                    // unrestricted permission. Otherwise initialization fails instead of running
                    // against a schema that does not match the assembly.
                    if (System.Security.SecurityManager.IsGranted(permission))
                    {
                        this.odbProvider.Upgrade();
                        // The new version is recorded only after Upgrade returns. If Upgrade
                        // throws, the old value stays and the next Initialize tries again.
                        this.SetVariable("SchemaVersion", asm.GetName().Version.Build.ToString(), true);
                    }
                    else
                    {
                        throw new InvalidOperationException("Database needs to be upgraded");
                    }
                }

                // The base initialization runs last, after the schema is current, so the provider
                // is never marked initialized on a database that failed to upgrade.
                base.Initialize(name, config);
            }
        }

        #endregion

        #endregion

        #region [ IEventExecute Members ]

        public event EventHandler<ExecutingEventArgs> Executing;

        public event EventHandler<ExecutedEventArgs> Executed;

        internal void OnExecuting(ExecutingEventArgs args)
        {
            // The event is read twice, so a handler removed between the check and the call on
            // another thread can still leave a null delegate.
            if (this.Executing != null)
                this.Executing(this, args);
        }

        internal void OnExecuted(ExecutedEventArgs args)
        {
            if (this.Executed != null)
                this.Executed(this, args);
        }

        #endregion
    }
}

/*
 * Checks the provider's Executing and Executed events. Each create, update and delete raises
 * Executing before its commit and Executed after it, and Executed carries the action name, id,
 * item type and item. An Executing handler that sets Cancel keeps its object out of the commit.
 * The constructor records every Executing action and every Executed argument in two lists, which
 * the tests compare once all the actions have run.
 */
using System;
using System.Collections.Generic;
using Telerik.Forums;
using Telerik.Forums.Data;
using Xunit;

namespace Tests
{
    public class EventTests
    {
        private readonly DefaultProvider provider = Host.Start(Host.Database("Events"));
        private readonly List<string> executing = new List<string>();
        private readonly List<ExecutedEventArgs> executed = new List<ExecutedEventArgs>();

        public EventTests()
        {
            this.provider.Executing += (sender, e) => this.executing.Add(e.Action);
            this.provider.Executed += (sender, e) => this.executed.Add(e);
        }

        [Fact]
        public void EachCreateUpdateAndDeleteIsAnnouncedBeforeAndAfterItsCommit()
        {
            bool storedWhenExecuted = false;
            // The flag is checked right after the first save, when CreateCategory is the only
            // event so far, so it proves the category is already stored when Executed fires.
            this.provider.Executed += (sender, e) => storedWhenExecuted = e.Action != "CreateCategory" || this.provider.GetCategory(e.ID) != null;
            Category category = (Category)this.provider.CreateCategory("Events");
            this.provider.SaveCategory(category);
            Assert.True(storedWhenExecuted);
            category.Description = "changed";
            this.provider.SaveCategory(category);
            Forum forum = this.provider.SaveForum("Forum", 0, category);
            Post post = this.provider.SavePost(forum, null, "Post", 0);
            this.provider.DeleteForum(forum);
            this.provider.DeleteCategory(category);

            // Deleting the forum announces DeleteForum and then DeletePost for its post, and both
            // of them come before DeleteCategory.
            string[] actions = { "CreateCategory", "UpdateCategory", "CreateForum", "CreatePost", "DeleteForum", "DeletePost", "DeleteCategory" };
            Assert.Equal(actions, this.executing);
            Assert.Equal(actions, this.executed.ConvertAll(e => e.Action));
            // Index 3 is CreatePost, the fourth action, and its Item must be the very object that
            // was saved.
            Assert.Equal(post.ID, this.executed[3].ID);
            Assert.Equal(typeof(IPost), this.executed[3].ItemType);
            Assert.Same(post, this.executed[3].Item);
            Assert.Equal(typeof(IForum), this.executed[4].ItemType);
            Assert.Equal(typeof(ICategory), this.executed[6].ItemType);
        }

        [Fact]
        public void ACancelledActionKeepsItsObjectOutOfTheCommit()
        {
            Category category = (Category)this.provider.CreateCategory("Kept");
            this.provider.SaveCategory(category);
            Forum forum = this.provider.SaveForum("Forum", 0, category);
            Post post = this.provider.SavePost(forum, null, "Post", 0);
            this.executed.Clear();
            // From here on, every action except UpdateForum is cancelled.
            this.provider.Executing += (sender, e) => e.Cancel = e.Action != "UpdateForum";

            Forum refused = (Forum)this.provider.CreateForum(category, "Refused", false, false, ForumStatus.Open);
            this.provider.SaveForum(refused);
            category.Name = "Renamed";
            this.provider.SaveCategory(category);
            this.provider.DeletePost(post);
            forum.Name = "Renamed";
            this.provider.SaveForum(forum);

            // The cancelled create, rename and delete leave the stored data as it was, and only
            // UpdateForum reaches Executed.
            Assert.Null(this.provider.GetForum(refused.ID));
            Assert.Equal("Kept", ((Category)this.provider.GetCategory(category.ID)).Name);
            Assert.NotNull(this.provider.GetPost(post.ID));
            Assert.Equal("Renamed", ((Forum)this.provider.GetForum(forum.ID)).Name);
            Assert.Equal(new[] { "UpdateForum" }, this.executed.ConvertAll(e => e.Action));
        }
    }
}

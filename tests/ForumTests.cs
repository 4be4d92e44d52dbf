/*
 * Exercises the provider's forum operations: saving with and without a category, finding, listing
 * by category, uncategorized and by ids, paging recent forums, counting posts and threads,
 * deleting with the forum's posts, hiding, keeping applications apart and rejecting an over-long
 * name. The constructor starts a provider and saves a "General" category, which is shared by the
 * tests that need one. The number passed to SaveForum orders the forums by creation time: the
 * recency checks show that a larger number is newer.
 */
using System;
using Nolics.ORMapper.Base;
using Telerik.Forums;
using Telerik.Forums.Data;
using Xunit;

namespace Tests
{
    public class ForumTests
    {
        private readonly string database = Host.Database("Forums");
        private readonly DefaultProvider provider;
        private readonly Category category;

        public ForumTests()
        {
            this.provider = Host.Start(this.database);
            this.category = (Category)this.provider.CreateCategory("General");
            this.provider.SaveCategory(this.category);
        }

        [Fact]
        public void ForumsAreSavedFoundListedAndDeleted()
        {
            Forum first = this.provider.SaveForum("First", 0, this.category);
            // Second is built by hand with a DateCreated of T0 plus one minute, which places it
            // between First at 0 and Loose at 2.
            Forum second = (Forum)this.provider.CreateForum(this.category.ID, "Second", true, true, ForumStatus.Open);
            second.DateCreated = Host.T0.AddMinutes(1);
            this.provider.SaveForum(second);
            // Loose has no category, so it is the only forum that the uncategorized listing
            // returns.
            Forum loose = this.provider.SaveForum("Loose", 2);
            first.Description = "updated";
            this.provider.SaveForum(first);
            Post thread = this.provider.SavePost(first, null, "Thread", 0);
            this.provider.SavePost(first, thread, "Reply", 1);

            Forum found = (Forum)this.provider.GetForum(first.ID);
            Assert.Equal("updated", found.Description);
            Assert.Equal(this.category.ID, ((IForum)found).Category.ID);
            // The thread and its reply are both posts, but only the thread counts as a thread,
            // which gives 2 posts and 1 thread.
            Assert.Equal(2, found.PostsCount);
            Assert.Equal(1, found.ThreadsCount);
            Assert.Equal(2, ((IForum)found).Posts.Count);
            Assert.Equal(new[] { "First", "Second", "Loose" }, Host.Names(this.provider.GetForums(false)));
            Assert.Equal(2, this.provider.GetForums(this.category, false).Count);
            Assert.Equal(new[] { "Loose" }, Host.Names(this.provider.GetForumsUncategorized(false)));
            // Newest first, the first page of two is Loose at 2 and then Second at 1, while First
            // at 0 falls off.
            Assert.Equal(new[] { "Loose", "Second" }, Host.Names(this.provider.GetRecentForums(0, 2)));
            // The ids mix a categorized forum and a loose one, and both are returned.
            Assert.Equal(2, this.provider.GetForums(new[] { first.ID, loose.ID }, false).Count);

            this.provider.DeleteForum(first.ID);
            // Deletes by id above and by a freshly read object here.
            this.provider.DeleteForum(this.provider.GetForum(second.ID));
            Assert.Equal(new[] { "Loose" }, Host.Names(this.provider.GetForums(false)));
        }

        [Fact]
        public void DeletingAForumTakesItsPostsAndLeavesOthers()
        {
            Forum doomed = this.provider.SaveForum("Doomed", 0);
            Forum other = this.provider.SaveForum("Other", 1);
            Post thread = this.provider.SavePost(doomed, null, "Thread", 0);
            Post reply = this.provider.SavePost(doomed, thread, "Reply", 1);
            Post nested = this.provider.SavePost(doomed, reply, "Nested", 2);
            Post kept = this.provider.SavePost(other, null, "Kept", 3);

            // Deleting the forum must take the thread, the reply and the reply to the reply.
            this.provider.DeleteForum(doomed);

            Assert.Null(this.provider.GetPost(thread.ID));
            Assert.Null(this.provider.GetPost(reply.ID));
            Assert.Null(this.provider.GetPost(nested.ID));
            // The post in the other forum stays.
            Assert.NotNull(this.provider.GetPost(kept.ID));
        }

        [Fact]
        public void RecentForumsArePagedNewestFirst()
        {
            for (int minute = 0; minute < 4; minute++)
                this.provider.SaveForum("F" + minute, minute);

            // With the forums at minutes 0 to 3, newest first is F3, F2, F1, F0; page 1 with a
            // size of 2 skips F3 and gives F2 and F1.
            Assert.Equal(new[] { "F2", "F1" }, Host.Names(this.provider.GetRecentForums(1, 2)));
        }

        [Fact]
        public void ExcludeHiddenLeavesOutHiddenForums()
        {
            this.provider.SaveForum("Open", 0, this.category);
            this.provider.SaveForum("Hidden", 1, this.category, ForumStatus.Hidden);
            this.provider.SaveForum("Loose", 2, null, ForumStatus.Hidden);

            // With excludeHidden set, the hidden forums drop out whether or not they have a
            // category, while false still lists all three.
            Assert.Equal(new[] { "Open" }, Host.Names(this.provider.GetForums(true)));
            Assert.Equal(new[] { "Open" }, Host.Names(this.provider.GetForums(this.category.ID, true)));
            Assert.Empty(this.provider.GetForumsUncategorized(true));
            Assert.Equal(3, this.provider.GetForums(false).Count);
        }

        [Fact]
        public void ForumsOfAnotherApplicationAreNotFound()
        {
            Forum mine = this.provider.SaveForum("Mine", 0);
            Forum hidden = this.provider.SaveForum("Hidden", 1, null, ForumStatus.Hidden);
            DefaultProvider other = Host.Start(this.database, "/other");
            Forum theirs = other.SaveForum("Theirs", 2);

            Assert.Null(other.GetForum(mine.ID));
            // Theirs belongs to the other application and Hidden is excluded, so only Mine is
            // returned.
            Assert.Equal(new[] { "Mine" }, Host.Names(this.provider.GetForums(new[] { mine.ID, theirs.ID, hidden.ID }, true)));
            // The other provider sees only its own forum among the same ids.
            Assert.Equal(new[] { "Theirs" }, Host.Names(other.GetForums(new[] { mine.ID, theirs.ID }, false)));
        }

        [Fact]
        public void ANameOverItsLengthFailsAtSaveAndTheValuesGoBack()
        {
            // The forum is read back from the provider, so the over-long name changes a stored
            // object.
            Forum forum = (Forum)this.provider.GetForum(this.provider.SaveForum("Short", 0).ID);
            forum.Name = new string('x', 129);

            Assert.Throws<LengthException>(() => this.provider.SaveForum(forum));
            Assert.Equal("Short", forum.Name);
            // The failed save puts the old name back both in memory and in the store.
            Assert.Equal("Short", ((Forum)this.provider.GetForum(forum.ID)).Name);
        }
    }
}

/*
 * Exercises the provider's post operations: saving threads and replies, finding, listing by
 * thread, author and forum, paging recent posts, listing threads, deleting with replies, hiding
 * and rejecting an over-long title. The constructor starts a provider and saves one forum, which
 * every test posts into. The number passed to SavePost orders the posts by creation time, and a
 * larger number is newer, as the recent-posts paging shows.
 */
using System;
using Nolics.ORMapper.Base;
using Telerik.Forums;
using Telerik.Forums.Data;
using Xunit;

namespace Tests
{
    public class PostTests
    {
        private readonly DefaultProvider provider;
        private readonly Forum forum;

        public PostTests()
        {
            this.provider = Host.Start(Host.Database("Posts"));
            this.forum = this.provider.SaveForum("Forum", 0);
        }

        [Fact]
        public void PostsAreSavedFoundListedAndDeleted()
        {
            Post thread = this.provider.SavePost(this.forum, null, "Thread", 0);
            // The post is built field by field instead of through the SavePost helper; ForumID and
            // Thread are given objects, not ids.
            Post first = (Post)this.provider.CreatePost(thread.ID);
            first.ForumID = this.forum;
            first.Thread = thread;
            first.Title = "First";
            first.Owner = "bob";
            // One minute after T0 places First between the thread at 0 and Second at 2.
            first.DateCreated = Host.T0.AddMinutes(1);
            this.provider.SavePost(first);
            Post second = this.provider.SavePost(this.forum, thread, "Second", 2);
            second.Content = "edited";
            this.provider.SavePost(second);

            Assert.Equal("edited", ((Post)this.provider.GetPost(second.ID)).Content);
            Assert.Equal(thread.ID, ((IPost)this.provider.GetPost(first.ID)).Parent.ID);
            // The second argument reverses the order, so false gives oldest first and true gives
            // newest first.
            Assert.Equal(new[] { "First", "Second" }, Host.Names(this.provider.GetPosts(thread.ID, false, false)));
            Assert.Equal(new[] { "Second", "First" }, Host.Names(this.provider.GetPosts(thread.ID, true, false)));
            Assert.Equal(new[] { "First", "Second" }, Host.Names(this.provider.GetPosts(thread)));
            Assert.Equal(new[] { "First" }, Host.Names(this.provider.GetPostsByAuthor("bob")));
            // The forum's posts come newest first: Second at 2, First at 1 and Thread at 0.
            Assert.Equal(new[] { "Second", "First", "Thread" }, Host.Names(this.provider.GetForumPosts(this.forum)));
            Assert.Equal(3, this.provider.GetForumPosts(this.forum.ID).Count);
            // The first page of two recent posts leaves out the thread, which is the oldest.
            Assert.Equal(new[] { "Second", "First" }, Host.Names(this.provider.GetRecentPosts(0, 2)));
            Assert.Equal(new[] { "Thread" }, Host.Names(this.provider.GetForumThreads(this.forum, false)));
            Assert.Equal(3, thread.ChildPostsCount);

            this.provider.DeletePost(first.ID);
            this.provider.DeletePost(this.provider.GetPost(second.ID));
            Assert.Equal(new[] { "Thread" }, Host.Names(this.provider.GetForumPosts(this.forum)));
        }

        [Fact]
        public void DeletingAPostTakesItsRepliesAndLeavesOthers()
        {
            Post thread = this.provider.SavePost(this.forum, null, "Thread", 0);
            // A thread's root stands in its own thread.
            thread.Thread = thread;
            this.provider.SavePost(thread);
            Post reply = this.provider.SavePost(this.forum, thread, "Reply", 1);
            Post nested = this.provider.SavePost(this.forum, reply, "Nested", 2);
            Post otherThread = this.provider.SavePost(this.forum, null, "Other", 3);

            // Deleting the thread takes its reply and the reply's own reply, while the other
            // thread stays.
            this.provider.DeletePost(thread);

            Assert.Null(this.provider.GetPost(reply.ID));
            Assert.Null(this.provider.GetPost(nested.ID));
            Assert.Equal(new[] { "Other" }, Host.Names(this.provider.GetForumPosts(this.forum)));
            Assert.NotNull(this.provider.GetPost(otherThread.ID));
        }

        [Fact]
        public void RecentPostsArePagedNewestFirst()
        {
            for (int minute = 0; minute < 4; minute++)
                this.provider.SavePost(this.forum, null, "P" + minute, minute);

            // With posts at minutes 0 to 3, newest first is P3, P2, P1, P0; page 1 with a size of
            // 2 gives P2 and P1.
            Assert.Equal(new[] { "P2", "P1" }, Host.Names(this.provider.GetRecentPosts(1, 2)));
        }

        [Fact]
        public void VisibleOnlyAndExcludeHiddenLeaveOutHiddenPosts()
        {
            Post thread = this.provider.SavePost(this.forum, null, "Thread", 0);
            this.provider.SavePost(this.forum, thread, "Shown", 1);
            this.provider.SavePost(this.forum, thread, "Hidden", 2, PostStatus.Hidden);
            this.provider.SavePost(this.forum, null, "Hidden thread", 3, PostStatus.Hidden);

            // With the visible-only flag the hidden reply drops out, while without the flags both
            // replies are returned.
            Assert.Equal(new[] { "Shown" }, Host.Names(this.provider.GetPosts(thread.ID, false, true)));
            Assert.Equal(2, this.provider.GetPosts(thread.ID, false, false).Count);
            // The hidden thread is left out when hidden posts are excluded, and it is counted
            // otherwise.
            Assert.Equal(new[] { "Thread" }, Host.Names(this.provider.GetForumThreads(this.forum.ID, true)));
            Assert.Equal(2, this.provider.GetForumThreads(this.forum.ID, false).Count);
        }

        [Fact]
        public void ATitleOverItsLengthFailsAtSaveAndTheValuesGoBack()
        {
            // The post is read back from the provider, so the over-long title changes a stored
            // object.
            Post post = (Post)this.provider.GetPost(this.provider.SavePost(this.forum, null, "Short", 0).ID);
            post.Title = new string('x', 129);

            Assert.Throws<LengthException>(() => this.provider.SavePost(post));
            Assert.Equal("Short", post.Title);
            // The failed save puts the old title back both in memory and in the store.
            Assert.Equal("Short", ((Post)this.provider.GetPost(post.ID)).Title);
        }
    }
}

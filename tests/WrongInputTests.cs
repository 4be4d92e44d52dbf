/*
 * Checks that save and delete calls refuse three kinds of input: null, items of types the provider
 * does not supply, and items created by a different provider. Two providers on separate databases
 * supply the items owned by another provider. The helpers compare each exception's message with
 * the host's message text. The final check confirms a refused delete leaves the other provider's
 * category in place.
 */
using System;
using System.Collections;
using Telerik.Forums;
using Telerik.Forums.Data;
using Xunit;

namespace Tests
{
    public class WrongInputTests
    {
        private readonly DefaultProvider provider = Host.Start(Host.Database("WrongInput"));
        private readonly DefaultProvider other = Host.Start(Host.Database("WrongInputOther"));

        /// <summary>
        /// Implements the interface without being one of the provider's own types. The provider
        /// must reject it by type.
        /// </summary>
        private class ForeignCategory : ICategory
        {
            /// <summary>
            /// A new Guid on every read, so no stored item can ever match this ID.
            /// </summary>
            public Guid ID { get { return Guid.NewGuid(); } }
            public IList Forums { get { return null; } }
        }

        private class ForeignForum : IForum
        {
            public Guid ID { get { return Guid.NewGuid(); } }
            public ICategory Category { get; set; }
            public IList Posts { get { return null; } }
        }

        private class ForeignPost : IPost
        {
            public Guid ID { get { return Guid.NewGuid(); } }
            public IPost Parent { get; set; }
            public IPost Thread { get; set; }
            public IForum ForumID { get; set; }
        }

        /// <summary>
        /// The expected message is the host's format text with the class's short name filled in,
        /// e.g. "ForeignCategory".
        /// </summary>
        private static void AssertNotSupported(Action action, string typeName)
        {
            NotSupportedException e = Assert.Throws<NotSupportedException>(action);
            Assert.Equal(string.Format(Host.Message("NotSupportedType"), typeName), e.Message);
        }

        private static void AssertOtherProvider(Action action)
        {
            InvalidOperationException e = Assert.Throws<InvalidOperationException>(action);
            Assert.Equal(Host.Message("ItemBelongsToOtherProvider"), e.Message);
        }

        [Fact]
        public void ACategoryThatIsNullForeignOrOfAnotherProviderIsRefused()
        {
            ICategory theirs = this.other.CreateCategory("Theirs");
            this.other.SaveCategory(theirs);

            // Besides the exception type, this checks that it names the parameter "category".
            Assert.Equal("category", Assert.Throws<ArgumentNullException>(() => this.provider.SaveCategory(null)).ParamName);
            // The cast picks the overload that takes the interface.
            Assert.Throws<ArgumentNullException>(() => this.provider.DeleteCategory((ICategory)null));
            AssertNotSupported(() => this.provider.SaveCategory(new ForeignCategory()), "ForeignCategory");
            AssertNotSupported(() => this.provider.DeleteCategory(new ForeignCategory()), "ForeignCategory");
            AssertOtherProvider(() => this.provider.SaveCategory(theirs));
            AssertOtherProvider(() => this.provider.DeleteCategory(theirs));
            // The refused delete must leave the other provider's category in place.
            Assert.NotNull(this.other.GetCategory(theirs.ID));
        }

        [Fact]
        public void AForumOrPostThatIsNullForeignOrOfAnotherProviderIsRefused()
        {
            // Forum and post are created in the other database, so only ownership, not type or
            // nullness, can be the reason for refusal.
            Forum theirs = this.other.SaveForum("Theirs", 0);
            Post theirPost = this.other.SavePost(theirs, null, "Theirs", 0);

            Assert.Throws<ArgumentNullException>(() => this.provider.SaveForum(null));
            Assert.Throws<ArgumentNullException>(() => this.provider.DeleteForum((IForum)null));
            Assert.Throws<ArgumentNullException>(() => this.provider.SavePost(null));
            Assert.Throws<ArgumentNullException>(() => this.provider.DeletePost((IPost)null));
            // CreatePost with a null parent post is rejected like the save and delete calls.
            Assert.Throws<ArgumentNullException>(() => this.provider.CreatePost((IPost)null));
            AssertNotSupported(() => this.provider.SaveForum(new ForeignForum()), "ForeignForum");
            AssertNotSupported(() => this.provider.DeleteForum(new ForeignForum()), "ForeignForum");
            AssertNotSupported(() => this.provider.SavePost(new ForeignPost()), "ForeignPost");
            AssertNotSupported(() => this.provider.DeletePost(new ForeignPost()), "ForeignPost");
            AssertOtherProvider(() => this.provider.SaveForum(theirs));
            AssertOtherProvider(() => this.provider.DeleteForum(theirs));
            AssertOtherProvider(() => this.provider.SavePost(theirPost));
            AssertOtherProvider(() => this.provider.DeletePost(theirPost));
        }
    }
}

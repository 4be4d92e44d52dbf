/*
 * Exercises the provider's category operations against a database named through Host: saving and
 * updating, finding by id, sorting, filtering by ids, counting forums, deleting, rejecting an
 * over-long name, unique names, keeping applications apart and leaving forums when their category
 * goes. The constructor starts a provider for every test, since xUnit builds a new instance of the
 * class per test. Where another application is needed, a second provider is started on the same
 * database with the path "/other", and the tests compare what each of the two providers can see.
 */
using System;
using System.Linq;
using Nolics.ORMapper.Base;
using Telerik.Forums;
using Telerik.Forums.Data;
using Xunit;

namespace Tests
{
    public class CategoryTests
    {
        private readonly string database = Host.Database("Categories");
        private readonly DefaultProvider provider;

        public CategoryTests()
        {
            this.provider = Host.Start(this.database);
        }

        /// <summary>
        /// Creates and saves a category in one step, then casts it to Category so that the tests
        /// can reach members that ICategory does not expose.
        /// </summary>
        private Category Save(string name)
        {
            ICategory category = this.provider.CreateCategory(name);
            this.provider.SaveCategory(category);
            return (Category)category;
        }

        [Fact]
        public void CategoriesAreSavedFoundSortedAndDeleted()
        {
            Category beta = this.Save("Beta");
            // Alpha is saved twice, first as new and then after Description changes, so the second
            // save takes the update path and the later GetCategory shows the change was stored.
            Category alpha = (Category)this.provider.CreateCategory();
            alpha.Name = "Alpha";
            this.provider.SaveCategory(alpha);
            alpha.Description = "first";
            this.provider.SaveCategory(alpha);
            IForum forum = this.provider.SaveForum("Inside", 0, beta);

            Assert.Equal("first", ((Category)this.provider.GetCategory(alpha.ID)).Description);
            // Guid.Empty matches no category, so the lookup answers null instead of throwing.
            Assert.Null(this.provider.GetCategory(Guid.Empty));
            // With "Name DESC", Beta comes before Alpha even though Alpha was saved second.
            Assert.Equal(new[] { "Beta", "Alpha" }, Host.Names(this.provider.GetCategories("Name DESC")));
            Assert.Equal(2, this.provider.GetCategories().Count);
            // Ids that match nothing, Guid.Empty and a fresh Guid, are passed over without error,
            // so only Beta comes back.
            Assert.Equal(new[] { "Beta" }, Host.Names(this.provider.GetCategoriesByIds(Guid.Empty, beta.ID, Guid.NewGuid())));
            Assert.Equal(1, beta.ForumsCount);
            Assert.Equal(forum.ID, ((IForum)((ICategory)beta).Forums[0]).ID);

            this.provider.DeleteCategory(alpha.ID);
            // Deletes by id above and by a freshly read object here, so both overloads are
            // covered.
            this.provider.DeleteCategory(this.provider.GetCategory(beta.ID));
            Assert.Empty(this.provider.GetCategories());
        }

        [Fact]
        public void TheStoredQueryAnswersTheCategoriesOfOneApplication()
        {
            this.Save("Ours");
            // A provider for another application on the same database; its category must stay out
            // of the stored query's results for "/app".
            DefaultProvider other = Host.Start(this.database, "/other");
            other.SaveCategory(other.CreateCategory("Theirs"));

            Assert.Equal(new[] { "Ours" }, Host.Names(Categories_static.GetResults("/app")));
        }

        [Fact]
        public void ANameOverItsLengthFailsAtSaveAndTheValuesGoBack()
        {
            // The category is read back from the provider, so it is a stored object when the
            // failing save has to roll its values back.
            Category category = (Category)this.provider.GetCategory(this.Save("Short").ID);
            category.Name = new string('x', 129);
            category.Description = "changed";

            // The 129-character name makes the save throw LengthException, and the checks that
            // follow show Name and Description are restored in memory and the stored list is
            // unchanged.
            Assert.Throws<LengthException>(() => this.provider.SaveCategory(category));
            Assert.Equal("Short", category.Name);
            Assert.Null(category.Description);
            Assert.Equal(new[] { "Short" }, Host.Names(this.provider.GetCategories()));
        }

        [Fact]
        public void CategoryNamesAreUnique()
        {
            this.Save("Same");
            // A second save with the same name throws, and only one category is left stored.
            Assert.ThrowsAny<Exception>(() => this.Save("Same"));
            Assert.Single(this.provider.GetCategories());
        }

        [Fact]
        public void AnotherApplicationDoesNotSeeTheCategory()
        {
            Category category = this.Save("Mine");
            DefaultProvider other = Host.Start(this.database, "/other");

            Assert.Null(other.GetCategory(category.ID));
            Assert.Empty(other.GetCategories());
            Assert.Empty(other.GetCategoriesByIds(category.ID));
        }

        [Fact]
        public void DeletingACategoryLeavesItsForums()
        {
            Category category = this.Save("Gone");
            Forum forum = this.provider.SaveForum("Stays", 0, category);

            this.provider.DeleteCategory(category);

            Assert.NotNull(this.provider.GetForum(forum.ID));
            // The forum survives the delete, but its Category reads as null afterwards.
            Assert.Null(this.provider.GetForum(forum.ID).Category);
        }
    }
}

using Nolics.ORMapper.Base;

namespace Telerik.Forums.Data
{
    /// <summary>
    /// Query type for loading Post records.
    /// </summary>
    public class Posts : Query<Post> {
        public Posts() : base()
        {
        }
    }
}

/*
 * Defines queries that return Category objects. One is bound to a stored procedure whose app
 * parameter is matched against Category.Application. GetResults sets that parameter and loads the
 * rows in one call, and a toolbox class reports the stored-procedure query's type to the designer.
 */
namespace Telerik.Forums.Data {
	
	using Nolics.ORMapper.Base;
	using System.ComponentModel;
	
	public class Categories : Nolics.ORMapper.Base.Query<Category> 
	{
	}
	[ToolboxItem(false)]
	[QueryProcedure("Categories_static", ProcedureName="sf_frm_GetCategories")]
	public class Categories_static : QueryProcedure<Category>
	{
		public Categories_static()
		{

         }
	#region  Parameters
		private string _fld__app;
		[StringValue(Length=50)]
		[QueryCondition(QueryCondition.Equal, ConditionField="Application")]
		public virtual string app
			{
			get{ return _fld__app;}
			set{ _fld__app=value;}
			}
		#endregion  Parameters
		#region Load/Save
		protected override void nn_SaveQueryData(OdbQuerySerialization serInfo)
			{
			base.nn_SaveQueryData (serInfo);
			// Writes app after the base query data, passing the same field as both the current and
			// the original value.
			serInfo.SetValue("app", this, _fld__app, _fld__app, typeof(System.String));
			}	//nn_SaveQueryData
		#endregion //Load/Save

		/// <summary>
		/// LoadAll runs only after app is set, so the procedure always receives the filter value.
		/// </summary>
		public static Categories_static GetResults(string p__app)
			{
			Categories_static qr = new Categories_static();
			qr.app = p__app;
			qr.LoadAll();
			return qr;
			}



	}	//class
	[ToolboxItem(typeof(Nolics.ORMapper.Base.Designer.QueryToolBoxItem))]
	public class Categories_static_TB : Nolics.ORMapper.Base.Designer.Query
	{
		public override System.Type ActualType()
			{
			return typeof(Categories_static);
			}
	}	//class

}  //namespace

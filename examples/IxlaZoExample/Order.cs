using IxlaZo.Common;

namespace IxlaZoExample
{
	/// <summary>
	/// One row of the order grid. Every column but Name may be empty, held as a null IxlaZo nullable.
	/// </summary>
	public class Order
	{
		private string name;
		private NullableInt32 quantity;
		private NullableDate dueDate;
		private NullableBoolean shipped;
		private NullableInt32 statusId;

		public Order()
		{
		}

		public Order(string name, NullableInt32 quantity, NullableDate dueDate, NullableBoolean shipped, NullableInt32 statusId)
		{
			this.name = name;
			this.quantity = quantity;
			this.dueDate = dueDate;
			this.shipped = shipped;
			this.statusId = statusId;
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public NullableInt32 Quantity
		{
			get { return quantity; }
			set { quantity = value; }
		}

		public NullableDate DueDate
		{
			get { return dueDate; }
			set { dueDate = value; }
		}

		public NullableBoolean Shipped
		{
			get { return shipped; }
			set { shipped = value; }
		}

		public NullableInt32 StatusId
		{
			get { return statusId; }
			set { statusId = value; }
		}
	}
}

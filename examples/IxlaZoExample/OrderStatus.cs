namespace IxlaZoExample
{
	/// <summary>
	/// The lookup list of the order grid: the grid stores Id and shows Name.
	/// </summary>
	public class OrderStatus
	{
		private int id;
		private string name;

		public OrderStatus(int id, string name)
		{
			this.id = id;
			this.name = name;
		}

		public int Id
		{
			get { return id; }
		}

		public string Name
		{
			get { return name; }
		}
	}
}

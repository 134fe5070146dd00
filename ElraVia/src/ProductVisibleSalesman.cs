/*
 * Links a product to a salesman by their ids, with a visibility flag.
 */
namespace ElraVia
{
  public class ProductVisibleSalesman
	{
	public int Id { get; set; }
	public bool Visible { get; set; }

	public int ProductId { get; set; }
	public int SalesmanId { get; set; }

	public virtual Product Product { get; set; }

	}
}

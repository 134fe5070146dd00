/*
 * Enumerations the pickers list through EnumeratorHelper.FillEnumeratorList, which turns each
 * value into an Id from its number and a Name from its identifier, in declaration order.
 */
namespace ElraVia.Enumerators
{
	// Values start at 1: Id 0 is the pickers' "All" entry.

	public enum SalesmanRole
	{
		Salesman = 1,
		Driver = 2,
		Supervisor = 3,
		Manager = 4,
	}

	public enum MethodofPayment
	{
		Cash = 1,
		Check = 2,
		CreditCard = 3,
	}

	public enum PaymentStatus
	{
		Unpaid = 1,
		PartiallyPaid = 2,
		Paid = 3,
	}

	public enum UserType
	{
		Salesman = 1,
		Administrator = 2,
	}

	public enum TypeTransaction
	{
		Invoices = 1,
		Orders = 2,
		Credits = 3,
	}

	public enum OrderStatus
	{
		Open = 1,
		Pending = 2,
		Shipped = 3,
		Delivered = 4,
		Cancelled = 5,
	}
}

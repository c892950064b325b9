#region Using Directives

using System;

#endregion
namespace FenviVio
{
	/// <summary>
	/// Stores a set of vendor and product IDs
	/// </summary>
	public class UsbParameters
	{
		#region Fields (private)

		uint	m_nVendorId		=0;
		uint	m_nProductId	=0;
		#endregion

		#region Constructors/Virtual Destructors

		/// <summary>
		/// Initializes a new instance of the <see cref="UsbParameters"/> class.
		/// </summary>
		public UsbParameters()
		: this(0,0)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="UsbParameters"/> class.
		/// </summary>
		/// <param name="VendorId">The vendor id.</param>
		/// <param name="ProductId">The product id.</param>
		public UsbParameters(uint VendorId, uint ProductId)
		{
			this.VendorId	=VendorId;
			this.ProductId	=ProductId;
		}
		#endregion




		#region Properties (public)

		/// <summary>
		/// Gets or sets the vendor id.
		/// </summary>
		/// <value>The vendor id.</value>
		public uint VendorId
		{
			get
			{
				return m_nVendorId;
			}

			set
			{
				m_nVendorId	=value;
			}
		}




		/// <summary>
		/// Gets or sets the product id.
		/// </summary>
		/// <value>The product id.</value>
		public uint ProductId
		{
			get
			{
				return m_nProductId;
			}

			set
			{
				m_nProductId	=value;
			}
		}
		#endregion


		/// <summary>
		/// Determines whether the specified <see cref="T:System.Object"></see> is equal to the current <see cref="T:System.Object"></see>.
		/// </summary>
		/// <param name="comparand">The <see cref="T:System.Object"></see> to compare with the current <see cref="T:System.Object"></see>.</param>
		/// <returns>true if the specified <see cref="T:System.Object"></see> is equal to the current <see cref="T:System.Object"></see>; otherwise, false.</returns>
		public override bool Equals(object comparand)
		{
			try
			{
				// A null comparand gets past the cast and throws when VendorId is read. Other
				// types throw here. Either way the catch returns false.
				UsbParameters comp	=(UsbParameters)comparand;

				return comp.VendorId == VendorId && comp.ProductId == ProductId;
			}
			catch
			{
				return false;
			}
		}




		/// <summary>
		/// Determines whether the specified <see cref="T:System.Object"></see> is equal to the current <see cref="T:System.Object"></see>.
		/// </summary>
		/// <param name="comparand">The <see cref="T:System.Object"></see> to compare with the current <see cref="T:System.Object"></see>.</param>
		/// <returns>true if the specified <see cref="T:System.Object"></see> is equal to the current <see cref="T:System.Object"></see>; otherwise, false.</returns>
		public bool Equals(UsbParameters comparand)
		{
			try
			{
				// A null comparand throws here and the catch turns it into false.
				return comparand.VendorId == VendorId && comparand.ProductId == ProductId;
			}
			catch
			{
				return false;
			}
		}




		public override int GetHashCode()
		{
			// Equal pairs always give equal hashes. Swapped IDs collide, e.g. 0x1234 and 0x5678
			// give 0x444C either way. Changing either ID while the object is a hash key leaves it
			// under the old hash.
			return (int)(VendorId ^ ProductId);
		}

		public static bool operator ==(UsbParameters a, UsbParameters b)
		{
			// This also covers both operands being null.
			if (Object.ReferenceEquals(a, b))
			{
				return true;
			}

			// The object casts keep these checks from calling this operator again.
			if (((object)a == null) || ((object)b == null))
			{
				return false;
			}

			return a.VendorId == b.VendorId && a.ProductId == b.ProductId;
		}


		public static bool operator !=(UsbParameters a, UsbParameters b)
		{
			// Defined through == so the two operators always agree.
			return !(a == b);
		}
	}
}

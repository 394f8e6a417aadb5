namespace Quanotra.XGen
{
	using System;
	using System.Collections;
	using System.Linq;
	
	public class DataItem
	{
		public DataItem(object value)
		{
			this.value = value;
		}

		
		//	Sauvegarde le nom du DataItem tel qu'il s'appelle dans le DataItemCollection donc cette information
		//	n'est pas perdue lorsque l'on passe ce DataItem par le biais d'un Fonction
		public string					Name
		{
			get;
			set;
		}
		
		public int Count
		{
			get;
			set;
		}

		public ICollection CollectionValue
		{
			get
			{
				return this.value as ICollection;
			}
		}

		public string					TextValue
		{
			get
			{
				return this.value.ToString ();
			}
		}


		public DataItem					this[string key]
		{
			get
			{
				return this.GetChild (key);
			}
		}

		
		/// <summary>
		/// The key "$name$" returns the stored Name rather than a child. Other keys resolve only
		/// when the value is exactly a DataItemCollection, first by key and then as a zero-based
		/// position; anything else yields null.
		/// </summary>
		public DataItem					GetChild(string key)
		{
			var type = this.value.GetType ();

			string KeyNameDataItem = "$name$";

			if (key == KeyNameDataItem)
			{
				//	Demande du nom du dataItem
				if (this.Name == null)
				{
					return null;
				}
				else
				{
					return new DataItem (this.Name);
				}
			}

			if (type == typeof (DataItemCollection))
			{
				var items = (DataItemCollection) this.value;

				//	Standard case
				if (items.ContainsKey (key))
				{
					return items[key];
				}

				int index;

				//	Special case where key is a numeric index

				if (int.TryParse (key, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out index))
				{
					// A numeric key such as "2" picks the third entry in enumeration order, and is
					// tried only after the literal key "2" is missing.
					var array = items.ToArray ();
					
					if ((index >= 0) &&
						(index < array.Length))
					{
						return array[index].Value;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// "$name$" renames this item instead of storing a child. Any other key needs a
		/// DataItemCollection value, which is updated in place so the change is seen through every
		/// reference.
		/// </summary>
		public void						SetChild(string key, DataItem value)
		{
			var type = this.value.GetType ();

			string KeyNameDataItem = "$name$";

			if (key == KeyNameDataItem)
			{
				//	Definit le nom du DataItem
				this.Name = value.TextValue;

				return;
			}

			if (type == typeof(DataItemCollection))
			{
				//	C'est une collection de dataItem on peut definir sa valeur puisque c'est une reference
				var colItems = (DataItemCollection)this.value;

				colItems[key] = value;

				return; 
			}
			else
			{
				throw new ArgumentException ("Invalid parent type");
			}
		}

		public override string			ToString()
		{
			return this.TextValue;
		}


		private readonly object	value;
	}
}

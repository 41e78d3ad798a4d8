/*
 * Gives a set of six enum categories value equality, so two instances holding the same six values
 * compare equal and hash alike and can serve as one key in hash-based collections.
 */
namespace SlurryImpedMeasApp
{
	/// <summary>
	/// 素材・指標毎のデータの集合を比較判断するためのオブジェクト
	/// </summary>
	class DataMaterialIndicatorCombination
	{
		public E_METERIAL_NAME Material { get; set; }
		public E_CONDUCTIVE_NAME Cconductive { get; set; }
		public E_BINDER_NAME Binder { get; set; }
		public E_SOLVENT_NAME Solvent { get; set; }
		public E_DISPERSANT_NAME Dispersant { get; set; }
		public E_RLAXATION_NAME Rlaxation { get; set; }

		/// <summary>
		/// Returns false for null or for any object that is not this type, and true only when all
		/// six enum properties match pairwise.
		/// </summary>
		public override bool Equals(object obj)
		{
			DataMaterialIndicatorCombination dmic = obj as DataMaterialIndicatorCombination;
			if (dmic == null) return false;

			if ((this.Material == dmic.Material) && (this.Cconductive == dmic.Cconductive) && (this.Binder == dmic.Binder)
				&& (this.Solvent == dmic.Solvent) && (this.Dispersant == dmic.Dispersant) && (this.Rlaxation == dmic.Rlaxation))
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		public override int GetHashCode()
		{
			// Starts at 17 and folds in each of the same six enum hashes used by Equals as
			// hash*23+h, so equal objects hash equally; unchecked lets the multiplication wrap
			// instead of throwing on overflow.
			unchecked
			{
				int hash = 17;

				hash = hash * 23 + this.Material.GetHashCode();
				hash = hash * 23 + this.Cconductive.GetHashCode();
				hash = hash * 23 + this.Binder.GetHashCode();
				hash = hash * 23 + this.Solvent.GetHashCode();
				hash = hash * 23 + this.Dispersant.GetHashCode();
				hash = hash * 23 + this.Rlaxation.GetHashCode();
				return hash;
			}
		}

	}
}

/*
 * Computes a string hash as result = 31 × result + char for each character; "ab" gives 97 × 31 +
 * 98 = 3105, and an empty string gives 0.
 */
namespace BelviRen.Common.Common {
	public static class HashCodeExtensions {
		private const int Multiplier = 31;

		public static int GetJavaHashCode(this string value){
			int result = 0;
			if (value.Length > 0){
				char[] val = value.ToCharArray();
				for (var i = 0; i < value.Length; i++){
					result = Multiplier * result + val[i];
				}
			}
			return result;
		}
	}
}

/*
 * Contract for any object that is advanced by a parameterless Update call.
 */
namespace Spine {
	public interface IUpdatable {
		void Update ();
	}
}

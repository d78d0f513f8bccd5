/*
 * Describes an updatable constraint that also reports a read-only integer Order.
 */
namespace Spine {

	public interface IConstraint : IUpdatable {
		int Order { get; }
	}
}

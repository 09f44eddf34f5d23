/*
 * Interface exposing a single read-only ActivityItem.Actions value named Action.
 */
using System;

namespace Grouper.CustomControls
{
	public interface IAddParameters
	{
		ActivityItem.Actions Action
		{ get; }
	}
}

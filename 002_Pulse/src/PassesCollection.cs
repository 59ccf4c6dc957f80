/*
 * Holds registered passes and hands out a cached array of the active ones in ascending PassOrder.
 * Add, Remove, or a pass changing Active or PassOrder marks the cache stale through its events,
 * and the next read of Passes rebuilds it. Do runs that array in order.
 */
using System.Collections.Generic;

namespace Pulse
{
	internal class PassesComparer : IComparer<AbstractPass>
	{
		public int Compare(AbstractPass x, AbstractPass y)
		{
			// Orders by ascending PassOrder. List.Sort is not stable, so passes with equal orders
			// have no fixed relative order.
			return x.PassOrder - y.PassOrder;
		}
	}

	/// <summary>
	/// Basic collection for game framework passes. It sorted via 'PassOrder'
	/// property sequentially in ascending order. This rule determine an order in which framework steps passes during game loop.
	/// </summary>
	public class PassesCollection
	{
		private readonly List<AbstractPass> _passes;
		private bool _passesCollectionChanged;
		private AbstractPass[] _sortedPasses;
		private static readonly PassesComparer Comparer = new PassesComparer();

		public PassesCollection()
		{
			_passes = new List<AbstractPass>();
			// Starts stale so the first read of Passes builds the array.
			_passesCollectionChanged = true;
		}

		public void Add(AbstractPass pass)
		{
			if (pass == null)
				return;
			// Subscribing lets later toggles or reorders invalidate the cache; Remove detaches the
			// same handlers.
			pass.ActiveChanged += OnPassChanged;
			pass.OrderChanged += OnPassChanged;
			_passes.Add(pass);
			_passesCollectionChanged = true;
		}

		public void Remove(AbstractPass pass)
		{
			if (pass == null)
				return;
			pass.ActiveChanged -= OnPassChanged;
			pass.OrderChanged -= OnPassChanged;
			_passes.Remove(pass);
			_passesCollectionChanged = true;
		}

		public AbstractPass[] Passes
		{
			get
			{
				if (_passesCollectionChanged)
				{
					var passesList = new List<AbstractPass>(_passes.Count);
					for (var i = 0; i < _passes.Count; i++)
					{
						var pass = _passes[i];
						// Inactive passes stay registered but are left out until they become
						// active again.
						if (!pass.Active)
							continue;
						passesList.Add(pass);
					}
					if (passesList.Count > 1)
						passesList.Sort(Comparer);
					_sortedPasses = passesList.ToArray();
					_passesCollectionChanged = false;
				}
				return _sortedPasses;
			}
		}

		public void Do(GameTime time)
		{
			// The array is read once, so a change raised during this loop only takes effect on the
			// next Do.
			var passes = Passes;
			for (var i = 0; i < passes.Length; i++)
				passes[i].Do(time);
		}

		protected void OnPassChanged()
		{
			_passesCollectionChanged = true;
		}
	}
}

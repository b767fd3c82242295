using System.Linq;
using brameRen.Common.Utils;
using System.ComponentModel;
using System.Windows.Data;

namespace System.ComponentModel
{
	public static class CollectionViewExtensions
	{
		/// <summary>
		/// Converts native source collection into wrapped collection view supporting converting native item type value into controlable font-toString representation.
		/// </summary>
		/// <typeparam name="TSource">Native source item type.</typeparam>
		/// <param name="sourceView">The source collection view object.</param>
		/// <param name="sourceNameAccessor">The native source item type accessor object to receive simple font-toString representation for controlable value.</param>
		/// <param name="nameConvertor">The optional list-specific value converter. If NULL, then value converted into native type item directly if possible.</param>
		/// <param name="onItemNotFound">Optional callback fired when there is no item in controlled collection view that can be current for possible native current index.</param>
		/// <returns></returns>
		public static ICollectionView ToCollectionView<TSource>(this ICollectionView sourceView, Func<TSource, string> sourceNameAccessor, TupleList<string, string> nameConvertor = null, Action<ICollectionView> onItemNotFound = null)
		{
			// The idx counter runs after OfType<TSource>, so NativeListIndex matches the source
			// position only when every source item is a TSource.
			var cameraList = new BindingList<ProxyMenuItem>(
				sourceView
				.OfType<TSource>()
				.Select((settingsValue, idx) =>
				{
					var settingsString = sourceNameAccessor(settingsValue);

					if (nameConvertor != null)
					{
						// Name matching ignores case, and the first matching pair wins.
						var conversionData = nameConvertor.Find(tuple => tuple.Item1.Equals(settingsString, StringComparison.OrdinalIgnoreCase));

						if (conversionData != null)
						{
							return new ProxyMenuItem
							{
								NativeListIndex = idx,
								_toString = () => conversionData.Item2,
								_toNative = _ => settingsValue
							};
						}
						else
						{
							// Items with no matching pair become Empty and are then dropped by the
							// -1 filter below, so they never appear in the returned view.
							return ProxyMenuItem.Empty;
						}
					}
					else
					{
						return new ProxyMenuItem
						{
							NativeListIndex = idx,
							_toString = () => settingsString,
							_toNative = _ => settingsValue
						};
					}
				})
				.Where(proxyMenuItem => proxyMenuItem.NativeListIndex != ProxyMenuItem.Empty.NativeListIndex)
				.ToList());

			var newCollectionView = CollectionViewSource.GetDefaultView(cameraList);

			newCollectionView.CurrentChanged += (sender, e) =>
			{
				// Only NullReferenceException and ArgumentOutOfRangeException from moving the
				// source are swallowed here; any other exception still propagates.
				try
				{
					var currentView = sender as ICollectionView;

					if (currentView == null) { return; }

					if (currentView.CurrentItem is ProxyMenuItem item)
					{
						sourceView.MoveCurrentToPosition(item.NativeListIndex);
					}
					else
					{
						// With no current proxy item, the source is moved to -1, leaving it with
						// no current item.
						sourceView.MoveCurrentToPosition(-1);
					}
				}
				catch (NullReferenceException) { }
				catch (ArgumentOutOfRangeException) { }
			};

			// When the source position has no proxy (a dropped item, or -1), the proxy's current
			// item is left as is and onItemNotFound is called instead.
			EventHandler sourceViewCurrentChangeHandler = (sender, e) =>
			{
				var cameraCurrentIndex = sourceView.CurrentPosition;

				var proxyMenuItem = newCollectionView
					.OfType<ProxyMenuItem>()
					.FirstOrDefault(proxy => proxy.NativeListIndex == cameraCurrentIndex);

				if (proxyMenuItem != null)
				{
					newCollectionView.MoveCurrentTo(proxyMenuItem);
				}
				else
				{
					onItemNotFound?.Invoke(newCollectionView);
				}
			};

			sourceView.CurrentChanged += sourceViewCurrentChangeHandler;

			// Run once now so the new view starts on the item that is already current in the
			// source.
			sourceViewCurrentChangeHandler(sourceView, new EventArgs());

			return newCollectionView;
		}

		public class ProxyMenuItem
		{
			/// <summary>
			/// The -1 index marks items to leave out, and Native returns null for this entry.
			/// </summary>
			public static readonly ProxyMenuItem Empty = new ProxyMenuItem
			{
				NativeListIndex = -1,
				_toString = () => "-",
				_toNative = _ => null
			};

			public int NativeListIndex { get; set; }
			public Func<string> _toString { private get; set; }
			public Func<int, object> _toNative { private get; set; }

			public override string ToString() => _toString();
			public object Native => _toNative(NativeListIndex);
		}
	}
}

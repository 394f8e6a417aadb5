/*
 * Base for factories that create and cache one string renderer per rendering info and font style.
 * Subclasses supply CreateStringRendering, and this class picks the matching font and cache.
 * Disposing the factory disposes every cached renderer.
 */
namespace SwissQRInvoice.Generation.Internal
{
	using System;
	using System.Collections.Concurrent;
	using System.Drawing;
	using System.Linq;

	internal abstract class StringRenderingFactory : IDisposable
	{
		private readonly IFont fontRegular;
		private readonly IFont fontBold;
		private readonly ConcurrentDictionary<int, IStringRendering> fontCacheRegular = new ConcurrentDictionary<int, IStringRendering>();
		private readonly ConcurrentDictionary<int, IStringRendering> fontCacheBold = new ConcurrentDictionary<int, IStringRendering>();

		public StringRenderingFactory(IFont fontRegular, IFont fontBold)
		{
			this.fontRegular = fontRegular;
			this.fontBold = fontBold;
		}

		public IStringRendering GetStringRendering(StringRenderingInfo info, FontStyle style)
		{
			ConcurrentDictionary<int, IStringRendering> cache;

			switch (style)
			{
				case FontStyle.Regular:
					cache = this.fontCacheRegular;
					break;
				case FontStyle.Bold:
					cache = this.fontCacheBold;
					break;
				default:
					throw new ArgumentOutOfRangeException("style");
			}

			// The cache key is only the hash code, so two infos with equal hashes share one
			// renderer; StringRenderingInfo leaves equality to its subclasses.
			var key = info.GetHashCode();

			// The check and the store are separate steps, so concurrent misses may each create a
			// renderer, and the later store replaces the earlier one.
			if (!cache.TryGetValue(key, out IStringRendering rendering))
			{
				// Create missing rendering
				var font = this.GetFont(style);
				rendering = this.CreateStringRendering(font, info, style);
				cache[key] = rendering;
			}

			// A renderer whose Style differs from the requested style is rejected with an
			// exception, not returned.
			if (rendering.Style == style)
			{
				return rendering;
			}

			throw new InvalidOperationException("String rendering face could not be resolved");
		}


		private IFont GetFont(FontStyle style)
		{
			switch (style)
			{
				case FontStyle.Regular:
					return this.fontRegular;
				case FontStyle.Bold:
					return this.fontBold;
				default:
					throw new ArgumentException("Invalid font style");
			}
		}

		protected abstract IStringRendering CreateStringRendering(IFont font, StringRenderingInfo info, FontStyle style);

		public void Dispose()
		{
			// Only cached renderers are disposed; the two fonts passed to the constructor are left
			// alone.
			this.fontCacheBold.Values.ToList().ForEach(x => x.Dispose());
			this.fontCacheRegular.Values.ToList().ForEach(x => x.Dispose());
		}
	}

	/// <summary>
	/// Carries no members; subclasses define the content that the cache hashes.
	/// </summary>
	internal abstract class StringRenderingInfo
	{
	}
}

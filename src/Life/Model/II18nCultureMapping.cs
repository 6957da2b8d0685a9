/*
 * Maps string keys to string arrays (CultureAlbum) and to single strings (CultureCode).
 */
using System;
using System.Collections.Generic;

namespace Life.Model
{
	public interface II18nCultureMapping
	{
		IDictionary<String, String[]> CultureAlbum { get; }

		IDictionary<String, String> CultureCode { get; }
	}
}

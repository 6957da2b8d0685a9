/*
 * Argument guards that throw ArgumentNullException, using the given name as the parameter name,
 * for a null object or for a null, empty or blank string.
 */
using System;
using System.Globalization;

public static class Assertion
{
	public static void AssertNotNull(object objectForAssertion, string objectName)
	{
		if (objectForAssertion == null)
			throw new ArgumentNullException(objectName, string.Format(CultureInfo.InvariantCulture, "Object '{0}' is null", objectName));
	}

	public static void AssertStringNotNull(string stringForAssertion, string objectName)
	{
		// Whitespace-only strings also fail this check.
		if (string.IsNullOrEmpty(stringForAssertion) || stringForAssertion.Trim().Length == 0)
			throw new ArgumentNullException(objectName, string.Format(CultureInfo.InvariantCulture, "String '{0}' is null or empty", objectName));
	}
}

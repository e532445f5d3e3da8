// Stand-in for the store's billing plugin (plain, not rebuilt): every purchase answers unpaid, i.e. fails with an error, unless a test's own call set paid.
using System;

public static class Billing {
	public static bool paid;

	// _done gets null when paid, otherwise the error.
	public static void Purchase(string _productId, Action<string> _done) {
		_done(paid ? null : "Purchase of " + _productId + " not completed");
	}
}

// Stand-in for the Prime31 plugins' error type P31Error, a plain stand-in.
namespace Prime31 {
	public class P31Error {
		public string message;

		public P31Error(string _message) {
			message = _message;
		}
	}
}

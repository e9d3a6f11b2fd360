// Stand-in for the ExtensionMethods namespace src `using`s, written for this build from its callers: no ExtensionMethods source here.
namespace ExtensionMethods {
	// src calls no extension method from it; a namespace needs one type to exist.
	internal static class NamespaceMarker { }
}

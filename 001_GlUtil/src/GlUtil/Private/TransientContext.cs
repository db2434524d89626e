namespace GlUtil.Private {
	// should be just value types
	//
	internal struct TransientContext {
		/// <summary>
		/// Since this is a struct, every copy carries its own refCount, and changing one copy
		/// leaves the others unchanged.
		/// </summary>
		internal uint refCount;
	}
}

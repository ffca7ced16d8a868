/*
 * Holds one lazily created instance each of the native, social and tag-manager bindings: the first
 * access to a property constructs the Android implementation, and later accesses return that same
 * object.
 */
using LanvoRix;

namespace Engine
{
public class MultiplatformManager : Singleton<MultiplatformManager>
{
	LanvoRix.INativeBindings _NativeBindings = null;
	public LanvoRix.INativeBindings NativeBindings {
		get {
			if (_NativeBindings == null)
				_NativeBindings = new NativeAndroidBindings();
			return _NativeBindings;
		}
	}
	
	ISocialBindings _SocialBindings = null;
	public ISocialBindings SocialBindings {
		get {
			if (_SocialBindings == null)
				_SocialBindings = new SocialAndroidBindings();
			return _SocialBindings;
		}
	}
	
	ITagManager _TagManager = null;
	public ITagManager TagManager {
		get {
			if (_TagManager == null)
				_TagManager = new TagManagerAndroid();
			return _TagManager;
		}
	}
}
}

/*
 * Supplies the loader's Facebook implementation as an IOSFacebook component, adding one if none
 * exists.
 */
namespace Facebook
{
    using global::FB;

    public class IOSFacebookLoader : CompiledFacebookLoader
    {
        protected override IFacebook fb {
            get {
                return FBComponentFactory.GetComponent<IOSFacebook>(IfNotExist.AddNew);
            }
        }
    }
}

/*
 * Gives stream and URI access to NCC, master SMIL and other resources.
 */
namespace Cydevex.Documents.DAISY2;

interface IDaisy2Resource
{
    Stream OpenNcc();
    Uri GetNccUri();
    Stream OpenMasterSmil();
    Uri GetMasterSmilUri();
    Stream Open(Uri uri);
}

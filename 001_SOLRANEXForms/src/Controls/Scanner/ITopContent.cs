/*
 * Contract with a single read-write flag telling whether flash is present.
 */
namespace SOLRANEX.Forms.Controls.Scanner
{
    public interface ITopContent
    {
        bool HasFlash { get; set; }
    }
}

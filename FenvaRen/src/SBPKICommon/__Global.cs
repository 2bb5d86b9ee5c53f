/*
 * Declares shared numeric constants for PKI code: validation option flags, request status values
 * and failure-information codes.
 */
namespace SBPKICommon {
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing.Design;
using SBConstants;
using SBMath;
using SBUtils;
using SBASN1;
using SBASN1Tree;
using SBRandom;
using SBSHA;

	[ComVisible(true)]
  public class __Global {
    /// <summary>
    /// The cvo options are distinct powers of two, so they combine with bitwise OR;
    /// cvoValidateChains | cvoValidateTimes gives 6.
    /// </summary>
    public const short cvoRecursiveValidation = 1;
    public const short cvoValidateChains = 2;
    public const short cvoValidateTimes = 4;
    public const short cvoCheckRevocationStatus = 8;
    public const short cvoRequireTimestamps = 16;
    public const short cvoIgnoreLocalTimestamps = 32;
    public const short cvoValidateTrusts = 64;
    /// <summary>
    /// The ps status values and the pfi failure codes each run consecutively from 0 and are single
    /// values, not flags.
    /// </summary>
    public const short psGranted = 0;
    public const short psGrantedWithMods = 1;
    public const short psRejection = 2;
    public const short psWaiting = 3;
    public const short psRevocationWarning = 4;
    public const short psRevocationNotification = 5;
    public const short psKeyUpdateWarning = 6;
    public const short pfiBadAlg = 0;
    public const short pfiBadMessageCheck = 1;
    public const short pfiBadRequest = 2;
    public const short pfiBadTime = 3;
    public const short pfiBadCertId = 4;
    public const short pfiBadDataFormat = 5;
    public const short pfiWrongAuthority = 6;
    public const short pfiIncorrectData = 7;
    public const short pfiMissingTimeStamp = 8;
    public const short pfiBadPOP = 9;
}
}

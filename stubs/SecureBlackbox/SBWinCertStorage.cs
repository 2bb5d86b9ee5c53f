// Replacement for the missing enumerated types of the crypto library's SBWinCertStorage unit, in the order the
// unit's own switches list them (TElWinCertStorage.MetaClass.SetupAccessRights, GetProviderString).
namespace SBWinCertStorage
{
	public enum TSBStorageType
	{
		stSystem,
		stMemory,
		stFile
	}

	public enum TSBStorageAccessType
	{
		atCurrentService,
		atCurrentUser,
		atCurrentUserGroupPolicy,
		atLocalMachine,
		atLocalMachineEnterprise,
		atLocalMachineGroupPolicy,
		atServices,
		atUsers
	}

	public enum TSBStorageProviderType
	{
		ptDefault,
		ptRsaDhDefault,
		ptDssDefault,
		ptBase,
		ptRsaSChannel,
		ptRsaSig,
		ptDssDh,
		ptEnhancedDssDf,
		ptEnhanced,
		ptBaseSmartCard,
		ptStrongApi,
		ptGost2001Sig,
		ptGost2001ExchSig
	}
}

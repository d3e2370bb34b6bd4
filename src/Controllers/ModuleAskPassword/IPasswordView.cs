namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleAskPassword
{
    /// <summary>
    /// Common interface between presenters and views allowing to ask a password.
    /// </summary>
    public interface IPasswordView
    {
        /// <summary>
        /// Password dialog actions. Unlock and Cancel end the dialog, and GetUserPassword returns
        /// the text typed so the caller can check it.
        /// </summary>
        void Unlock();

        void Cancel();

        string GetUserPassword();      
    }
}

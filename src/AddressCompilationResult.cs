/// <summary>
/// Holds the pass or fail outcome of an address computation; IsFailed always returns the opposite
/// of IsSuccess, which is fixed at construction.
/// </summary>
public class AddressCompilationResult
{
    #region Members

    private readonly bool _isSuccess;
    #endregion

    #region Constructor

    public AddressCompilationResult(bool isSuccess)
    {
        _isSuccess = isSuccess;
    }
    #endregion

    #region Properties

    public bool IsSuccess
    {
        get { return _isSuccess; }
    }

    public bool IsFailed
    {
        get { return !_isSuccess; }
    }

    #endregion
}

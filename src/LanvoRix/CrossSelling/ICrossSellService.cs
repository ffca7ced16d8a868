namespace LanvoRix.CrossSelling
{
    public interface ICrossSellService
    {
        /// Returns true if the provided game is owned by us, false otherwise.
        bool IsOwnApplicationId(string appid);
    }
}

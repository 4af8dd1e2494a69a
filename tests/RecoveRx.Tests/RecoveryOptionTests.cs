using RecoveRx;
using Xunit;

namespace RecoveRx.Tests
{
    public class RecoveryOptionTests
    {
        [Fact]
        public void DefaultChecksOnlyPicturesAndCountsAsASelection()
        {
            RecoveryOption option = new RecoveryOption();
            option.LoadDefault();

            Assert.True(option.CheckSelectItems());
            Assert.All(option.picture, item => Assert.True(item.IsChecked));
            Assert.All(new[] { option.video, option.document, option.others },
                       category => Assert.All(category, item => Assert.False(item.IsChecked)));
        }

        [Fact]
        public void SelectionNeedsOneCheckedTypeInAnyCategory()
        {
            RecoveryOption option = new RecoveryOption();
            option.LoadDefault();
            for (int i = 0; i < option.picture.Length; i++)
            {
                option.all[0][i].IsChecked = false;
            }
            Assert.False(option.CheckSelectItems());

            option.all[3][option.others.Length - 1].IsChecked = true;
            Assert.True(option.CheckSelectItems());
        }
    }
}

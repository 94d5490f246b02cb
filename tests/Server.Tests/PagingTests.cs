using Domain.Model;

namespace Server.Tests;

public class PagingTests
{
    [Fact]
    public void Page_counts_round_up_and_HasMore_follows_the_total()
    {
        Assert.Equal(3, new PaginationModel { TotalNumber = 41, PageSize = 20 }.TotalPage);
        Assert.Equal(2, new PaginationModel { TotalNumber = 40, PageSize = 20 }.TotalPage);
        var page = new PageModel<int>(2, 41, 20, new List<int>());
        Assert.Equal(3, page.TotalPage);
        Assert.True(page.HasMore);
        Assert.False(new PageModel<int>(3, 41, 20, new List<int>()).HasMore);
    }
}

/*
 * Supplies the menu entries asynchronously as a list.
 */
using SalesAcademy.Models.SalesAcademy;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SalesAcademy
{
    public interface IMenuService
    {        
        Task<List<MenuEntry>> FetchEntries();
    }
}

/*
 * Plain data for one order line: description, unit price, quantity and line total.
 */
namespace WebApi.Entities.PedFacil
{
    public class pdPedidoItemOld
    {
        public string Descricao { get; set; }
        public decimal? ValorUnitario { get; set; }
        public int? Quantidade { get; set; }
        public decimal? ValorTotal { get; set; }
    }
}

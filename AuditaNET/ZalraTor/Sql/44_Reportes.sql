-- Procedures that the reports of Core CLS_Reports_BAL run and that nothing in the program installs: sales and purchases
-- of the valid SAT CFDI (gMaestraSAT; Clientes = issued, Proveedores = received) in pesos, 80-20 (Pareto) by customer,
-- supplier and product, by month of a year, and the products of a year by month.
CREATE OR ALTER PROCEDURE dbo.usp_AUDITANET_Pareto @Origen NVARCHAR(20), @PorProducto BIT, @FechaInicial DATETIME, @FechaFinal DATETIME
AS
BEGIN
    SET NOCOUNT ON;
    SELECT Clave, Nombre, Importe, Porcentaje, Acumulado, CASE WHEN Acumulado - Porcentaje < 80 THEN 'A' ELSE 'B' END AS Clase
    FROM (SELECT Clave, Nombre, Importe, 100.0 * Importe / NULLIF(SUM(Importe) OVER (), 0) AS Porcentaje,
            100.0 * SUM(Importe) OVER (ORDER BY Importe DESC, Clave ROWS UNBOUNDED PRECEDING) / NULLIF(SUM(Importe) OVER (), 0) AS Acumulado
        FROM (SELECT Clave, MAX(Nombre) AS Nombre, SUM(Importe) AS Importe
            FROM (SELECT CASE WHEN @PorProducto = 1 THEN D.noIdentificacion WHEN @Origen = 'Clientes' THEN M.RFCReceptorSAT ELSE M.RFCEmisorSAT END AS Clave,
                    CASE WHEN @PorProducto = 1 THEN D.Descripcion WHEN @Origen = 'Clientes' THEN M.RazonSocialReceptorSAT ELSE M.RazonSocialEmisorSAT END AS Nombre,
                    CASE WHEN @PorProducto = 1 THEN D.Importe ELSE M.SubtotalSAT END * ISNULL(NULLIF(M.TipoCambioSAT, 0), 1) AS Importe
                FROM gMaestraSAT M LEFT JOIN gComprobanteSATENC C ON @PorProducto = 1 AND C.UUIDSAT = M.UUIDSAT AND C.NUM_DOC > 0
                    LEFT JOIN gComprobanteSATDET D ON D.NUM_DOC = C.NUM_DOC
                WHERE M.NUM_DOC > 0 AND M.OrigenSAT = @Origen AND ISNULL(M.CanceladoSAT, 0) = 0 AND LOWER(LEFT(M.TipoComprobanteSAT, 1)) = 'i'
                    AND CAST(M.FechaTimbradoSAT AS DATE) BETWEEN CAST(@FechaInicial AS DATE) AND CAST(@FechaFinal AS DATE) AND (@PorProducto = 0 OR D.NUM_DOC IS NOT NULL)) L
            GROUP BY Clave) T) P
    ORDER BY Importe DESC, Clave;
END
GO
CREATE OR ALTER PROCEDURE dbo.usp_AUDITANET_GET_VENTAS_POR_CLIENTE @FechaInicial DATETIME, @FechaFinal DATETIME
AS EXEC dbo.usp_AUDITANET_Pareto 'Clientes', 0, @FechaInicial, @FechaFinal;
GO
CREATE OR ALTER PROCEDURE dbo.usp_AUDITANET_GET_COMPRAS_POR_PROVEEDOR @FechaInicial DATETIME, @FechaFinal DATETIME
AS EXEC dbo.usp_AUDITANET_Pareto 'Proveedores', 0, @FechaInicial, @FechaFinal;
GO
CREATE OR ALTER PROCEDURE dbo.usp_AUDITANET_GET_VENTAS_POR_PRODUCTO @FechaInicial DATETIME, @FechaFinal DATETIME
AS EXEC dbo.usp_AUDITANET_Pareto 'Clientes', 1, @FechaInicial, @FechaFinal;
GO
CREATE OR ALTER PROCEDURE dbo.usp_AUDITANET_GET_COMPRAS_POR_PRODUCTO @FechaInicial DATETIME, @FechaFinal DATETIME
AS EXEC dbo.usp_AUDITANET_Pareto 'Proveedores', 1, @FechaInicial, @FechaFinal;
GO
-- Month by month of the year: sales (Ventas) and purchases (Compras) before taxes, in pesos.
CREATE OR ALTER PROCEDURE dbo.usp_AUDITANET_GET_COMPRAS_TOTALES @ANIO INT
AS
BEGIN
    SET NOCOUNT ON;
    SELECT MONTH(M.FechaTimbradoSAT) AS Mes,
        SUM(CASE WHEN M.OrigenSAT = 'Clientes' THEN M.SubtotalSAT * ISNULL(NULLIF(M.TipoCambioSAT, 0), 1) ELSE 0 END) AS Ventas,
        SUM(CASE WHEN M.OrigenSAT = 'Proveedores' THEN M.SubtotalSAT * ISNULL(NULLIF(M.TipoCambioSAT, 0), 1) ELSE 0 END) AS Compras
    FROM gMaestraSAT M
    WHERE M.NUM_DOC > 0 AND YEAR(M.FechaTimbradoSAT) = @ANIO AND ISNULL(M.CanceladoSAT, 0) = 0 AND LOWER(LEFT(M.TipoComprobanteSAT, 1)) = 'i'
        AND M.OrigenSAT IN ('Clientes', 'Proveedores')
    GROUP BY MONTH(M.FechaTimbradoSAT) ORDER BY Mes;
END
GO
CREATE OR ALTER PROCEDURE dbo.usp_AUDITANET_GET_VENTAS_TOTALES @ANIO INT
AS EXEC dbo.usp_AUDITANET_GET_COMPRAS_TOTALES @ANIO;
GO
-- Products of the valid SAT CFDI of the year (of one origin, or all when @ORIGEN is empty): amount by month and in the year.
CREATE OR ALTER PROCEDURE dbo.SP_AUD_RESUMENPRODUCTOSANUAL @ORIGEN NVARCHAR(100), @ANIO INT
AS
BEGIN
    SET NOCOUNT ON;
    SELECT D.noIdentificacion AS Producto, MAX(D.Descripcion) AS Descripcion,
        SUM(CASE WHEN MONTH(M.FechaTimbradoSAT) = 1 THEN D.Importe ELSE 0 END) AS Enero, SUM(CASE WHEN MONTH(M.FechaTimbradoSAT) = 2 THEN D.Importe ELSE 0 END) AS Febrero,
        SUM(CASE WHEN MONTH(M.FechaTimbradoSAT) = 3 THEN D.Importe ELSE 0 END) AS Marzo, SUM(CASE WHEN MONTH(M.FechaTimbradoSAT) = 4 THEN D.Importe ELSE 0 END) AS Abril,
        SUM(CASE WHEN MONTH(M.FechaTimbradoSAT) = 5 THEN D.Importe ELSE 0 END) AS Mayo, SUM(CASE WHEN MONTH(M.FechaTimbradoSAT) = 6 THEN D.Importe ELSE 0 END) AS Junio,
        SUM(CASE WHEN MONTH(M.FechaTimbradoSAT) = 7 THEN D.Importe ELSE 0 END) AS Julio, SUM(CASE WHEN MONTH(M.FechaTimbradoSAT) = 8 THEN D.Importe ELSE 0 END) AS Agosto,
        SUM(CASE WHEN MONTH(M.FechaTimbradoSAT) = 9 THEN D.Importe ELSE 0 END) AS Septiembre, SUM(CASE WHEN MONTH(M.FechaTimbradoSAT) = 10 THEN D.Importe ELSE 0 END) AS Octubre,
        SUM(CASE WHEN MONTH(M.FechaTimbradoSAT) = 11 THEN D.Importe ELSE 0 END) AS Noviembre, SUM(CASE WHEN MONTH(M.FechaTimbradoSAT) = 12 THEN D.Importe ELSE 0 END) AS Diciembre,
        SUM(D.Importe) AS Total
    FROM gMaestraSAT M INNER JOIN gComprobanteSATENC C ON C.UUIDSAT = M.UUIDSAT AND C.NUM_DOC > 0 INNER JOIN gComprobanteSATDET D ON D.NUM_DOC = C.NUM_DOC
    WHERE M.NUM_DOC > 0 AND YEAR(M.FechaTimbradoSAT) = @ANIO AND ISNULL(M.CanceladoSAT, 0) = 0 AND (ISNULL(@ORIGEN, '') = '' OR M.OrigenSAT = @ORIGEN)
    GROUP BY D.noIdentificacion ORDER BY Total DESC, Producto;
END

-- The catalogues that the CFDI import fills on request (ANRI's import flags and the request's Import* fields: CLS_LoaderDataSet,
-- CLS_ImportarCFDISATv2.ImportBooksAdicionales) and that CLS_UtilImport fills from the imported CFDI: clients (eClient), suppliers
-- (eSupplier), workers (eEmployee), products sold (eProduct) and bought (eProductSupplier), payroll concepts (eProductTrabajador).
-- Each table has the eBook control columns and then the columns of the loader's table (CLS_SchemaTables); the template of each
-- book is its columns, and SP_BulkInsertToTables adds the work table's rows that are new by the book's key.
EXEC dbo.usp_RegistraBook 'eClient', 'eClient';
EXEC dbo.usp_RegistraBook 'eSupplier', 'eSupplier';
EXEC dbo.usp_RegistraBook 'eEmployee', 'eEmployee';
EXEC dbo.usp_RegistraBook 'eProduct', 'eProduct';
EXEC dbo.usp_RegistraBook 'eProductSupplier', 'eProductSupplier';
EXEC dbo.usp_RegistraBook 'eProductTrabajador', 'eProductTrabajador';
GO
IF OBJECT_ID('eClient') IS NULL
CREATE TABLE eClient (NUM_DOC INT NOT NULL PRIMARY KEY, CVE_ENC INT NULL, CVE_BLOQ INT NULL, FHA_ALTA DATETIME NULL, FHA_CAMBIO DATETIME NULL,
    USUARIO NVARCHAR(50) NULL, ULTIMOUSR NVARCHAR(50) NULL, ACTUALIZADO BIT NULL, NUMDOCPADRE INT NULL, BLQPADRE INT NULL, CONT_ENC INT NULL,
    Clave NVARCHAR(255) NULL, RFC NVARCHAR(255) NULL, NombreComercial NVARCHAR(255) NULL, RazonSocial NVARCHAR(255) NULL, Calle NVARCHAR(255) NULL,
    NoExterior NVARCHAR(255) NULL, NoInterior NVARCHAR(255) NULL, Referencia NVARCHAR(255) NULL, Colonia NVARCHAR(255) NULL, Localidad NVARCHAR(255) NULL,
    Municipio NVARCHAR(255) NULL, Estado NVARCHAR(255) NULL, Pais NVARCHAR(255) NULL, Telefono NVARCHAR(255) NULL, Telefono2 NVARCHAR(255) NULL,
    Fax NVARCHAR(255) NULL, Web NVARCHAR(255) NULL, Observaciones NVARCHAR(255) NULL, IdPais INT NULL, IdEstado INT NULL, CodigoPostal NVARCHAR(255) NULL,
    ParentId INT NULL, IsActive BIT NULL, RFCType INT NULL, CoreBusinessId INT NULL, ExecutiveId INT NULL, MarketSegmentId INT NULL, Email NVARCHAR(255) NULL,
    StatusId INT NULL, RefCliente NVARCHAR(255) NULL, DiasCredito INT NULL, DescDepartamento NVARCHAR(255) NULL, Departamento NVARCHAR(255) NULL,
    DescCtaContable NVARCHAR(255) NULL, ClaveCliente NVARCHAR(255) NULL, ClaveProveedor NVARCHAR(255) NULL, CveCtaContable NVARCHAR(255) NULL,
    CveCtaContableExtra NVARCHAR(255) NULL, CveDeptoContableExtra NVARCHAR(255) NULL, cxpFormaPago NVARCHAR(255) NULL, CtaDestSAT NVARCHAR(255) NULL,
    BancoDestNalSAT NVARCHAR(255) NULL, BancoDestExtranjeroSAT NVARCHAR(255) NULL, NumCtaPago NVARCHAR(255) NULL, AgrupadorSAT NVARCHAR(255) NULL,
    Grupo NVARCHAR(255) NULL, ResidenciaFiscal NVARCHAR(255) NULL, NumRegIdTrib NVARCHAR(255) NULL, UsoCFDI NVARCHAR(255) NULL, ValidaCtaContable INT NULL,
    CveFlujoPagosClientes NVARCHAR(255) NULL, CveFlujoPagosProv NVARCHAR(255) NULL, ValInterna NVARCHAR(255) NULL, CveEjecutivo NVARCHAR(255) NULL,
    RegimenFiscalReceptor NVARCHAR(255) NULL);
IF OBJECT_ID('eSupplier') IS NULL
CREATE TABLE eSupplier (NUM_DOC INT NOT NULL PRIMARY KEY, CVE_ENC INT NULL, CVE_BLOQ INT NULL, FHA_ALTA DATETIME NULL, FHA_CAMBIO DATETIME NULL,
    USUARIO NVARCHAR(50) NULL, ULTIMOUSR NVARCHAR(50) NULL, ACTUALIZADO BIT NULL, NUMDOCPADRE INT NULL, BLQPADRE INT NULL, CONT_ENC INT NULL,
    Clave NVARCHAR(255) NULL, RFC NVARCHAR(255) NULL, NombreComercial NVARCHAR(255) NULL, RazonSocial NVARCHAR(255) NULL, Calle NVARCHAR(255) NULL,
    NoExterior NVARCHAR(255) NULL, NoInterior NVARCHAR(255) NULL, Referencia NVARCHAR(255) NULL, Colonia NVARCHAR(255) NULL, Localidad NVARCHAR(255) NULL,
    Municipio NVARCHAR(255) NULL, Estado NVARCHAR(255) NULL, Pais NVARCHAR(255) NULL, Telefono NVARCHAR(255) NULL, Telefono2 NVARCHAR(255) NULL,
    Fax NVARCHAR(255) NULL, Web NVARCHAR(255) NULL, IdPais INT NULL, IdEstado INT NULL, CodigoPostal NVARCHAR(255) NULL, ParentId INT NULL, IsActive BIT NULL,
    RFCType INT NULL, CoreBusinessId INT NULL, ExecutiveId INT NULL, MarketSegmentId INT NULL, Email NVARCHAR(255) NULL, CveCtaContable NVARCHAR(255) NULL,
    CveCtaContableExtra NVARCHAR(255) NULL, CveDeptoContableExtra NVARCHAR(255) NULL, Observaciones NVARCHAR(255) NULL, ValInterna NVARCHAR(255) NULL,
    RegimenFiscalReceptor NVARCHAR(255) NULL);
IF OBJECT_ID('eEmployee') IS NULL
CREATE TABLE eEmployee (NUM_DOC INT NOT NULL PRIMARY KEY, CVE_ENC INT NULL, CVE_BLOQ INT NULL, FHA_ALTA DATETIME NULL, FHA_CAMBIO DATETIME NULL,
    USUARIO NVARCHAR(50) NULL, ULTIMOUSR NVARCHAR(50) NULL, ACTUALIZADO BIT NULL, NUMDOCPADRE INT NULL, BLQPADRE INT NULL, CONT_ENC INT NULL,
    RFC NVARCHAR(255) NULL, RazonSocial NVARCHAR(255) NULL, Nombre NVARCHAR(255) NULL, RFCEmpresa NVARCHAR(255) NULL, RegistroPatronal NVARCHAR(255) NULL,
    Curp NVARCHAR(255) NULL, NumSeguridadSocial NVARCHAR(255) NULL, FechaInicioRelLaboral DATETIME NULL, Antiguedad NVARCHAR(255) NULL,
    TipoContrato NVARCHAR(255) NULL, Sindicalizado NVARCHAR(255) NULL, TipoJornada NVARCHAR(255) NULL, TipoRegimen NVARCHAR(255) NULL,
    NumEmpleado NVARCHAR(255) NULL, Departamento NVARCHAR(255) NULL, Puesto NVARCHAR(255) NULL, RiesgoPuesto NVARCHAR(255) NULL,
    PeriodicidadPago NVARCHAR(255) NULL, MetodoDePago NVARCHAR(255) NULL, Banco NVARCHAR(255) NULL, CuentaBancaria NVARCHAR(255) NULL,
    SalarioBaseCotApor FLOAT NULL, SalarioDiarioIntegrado FLOAT NULL, ClaveEntFed NVARCHAR(255) NULL, AgrupadorSAT NVARCHAR(255) NULL,
    EstatusMigracionEspirit INT NULL, CLAVE_EMPRESA NVARCHAR(255) NULL, CLAVE_SUCURSAL NVARCHAR(255) NULL, CLAVE_DEPARTAMENTO NVARCHAR(255) NULL,
    CLAVE_PUESTO NVARCHAR(255) NULL, CLAVE_CENTROC NVARCHAR(255) NULL);
IF OBJECT_ID('eProduct') IS NULL
CREATE TABLE eProduct (NUM_DOC INT NOT NULL PRIMARY KEY, CVE_ENC INT NULL, CVE_BLOQ INT NULL, FHA_ALTA DATETIME NULL, FHA_CAMBIO DATETIME NULL,
    USUARIO NVARCHAR(50) NULL, ULTIMOUSR NVARCHAR(50) NULL, ACTUALIZADO BIT NULL, NUMDOCPADRE INT NULL, BLQPADRE INT NULL, CONT_ENC INT NULL,
    Clave NVARCHAR(255) NULL, Descripcion NVARCHAR(1000) NULL, DescripcionLarga NVARCHAR(1000) NULL, IdCategoria INT NULL, ValorUnitario FLOAT NULL,
    Impuesto FLOAT NULL, IdMoneda INT NULL, CodigoProducto NVARCHAR(255) NULL, Medida NVARCHAR(255) NULL, CveCtaContable NVARCHAR(255) NULL,
    Empaque NVARCHAR(255) NULL, Agrupacion1 NVARCHAR(255) NULL, Agrupacion2 NVARCHAR(255) NULL, CanEmp FLOAT NULL, CanUM FLOAT NULL, CantidadMinima FLOAT NULL,
    CantidadMaxima FLOAT NULL, PrecioDeVenta2 FLOAT NULL, PrecioDeVenta3 FLOAT NULL, PrecioDeVenta4 FLOAT NULL, Peso FLOAT NULL, Impuestos NVARCHAR(255) NULL,
    Impuestos_multid INT NULL, Exis_TeorC FLOAT NULL, Exis_TeorU FLOAT NULL, Ult_Prec FLOAT NULL, fha_ent DATETIME NULL, Ult_Prsa FLOAT NULL, fhaSal DATETIME NULL,
    factor_con NVARCHAR(255) NULL, Cve_Ingred NVARCHAR(255) NULL, RazonSocialProveedor NVARCHAR(255) NULL, RFCProveedor NVARCHAR(255) NULL, PrecioMinimo FLOAT NULL,
    PrecioMaximo FLOAT NULL, IEPS FLOAT NULL, AfectaExistencia NVARCHAR(255) NULL, AgrupadorSAT NVARCHAR(255) NULL, ClaveProdServ NVARCHAR(255) NULL,
    ClaveUnidad NVARCHAR(255) NULL, Descuento NVARCHAR(255) NULL, ValidaCtaContable INT NULL, CostoFijo INT NULL, CuentaCompaq INT NULL, Esrecurrente BIT NULL,
    impuesto_multid INT NULL);
IF OBJECT_ID('eProductSupplier') IS NULL
CREATE TABLE eProductSupplier (NUM_DOC INT NOT NULL PRIMARY KEY, CVE_ENC INT NULL, CVE_BLOQ INT NULL, FHA_ALTA DATETIME NULL, FHA_CAMBIO DATETIME NULL,
    USUARIO NVARCHAR(50) NULL, ULTIMOUSR NVARCHAR(50) NULL, ACTUALIZADO BIT NULL, NUMDOCPADRE INT NULL, BLQPADRE INT NULL, CONT_ENC INT NULL,
    Clave NVARCHAR(255) NULL, Descripcion NVARCHAR(1000) NULL, DescripcionLarga NVARCHAR(1000) NULL, IdCategoria INT NULL, ValorUnitario FLOAT NULL,
    Impuesto FLOAT NULL, IdMoneda INT NULL, CodigoProducto NVARCHAR(255) NULL, Medida NVARCHAR(255) NULL, CveCtaContable NVARCHAR(255) NULL,
    Empaque NVARCHAR(255) NULL, Agrupacion1 NVARCHAR(255) NULL, Agrupacion2 NVARCHAR(255) NULL, CanEmp FLOAT NULL, CanUM FLOAT NULL, CantidadMinima FLOAT NULL,
    CantidadMaxima FLOAT NULL, PrecioDeVenta2 FLOAT NULL, PrecioDeVenta3 FLOAT NULL, PrecioDeVenta4 FLOAT NULL, Peso FLOAT NULL, Impuestos NVARCHAR(255) NULL,
    Impuestos_multid INT NULL, Exis_TeorC FLOAT NULL, Exis_TeorU FLOAT NULL, Ult_Prec FLOAT NULL, fha_ent DATETIME NULL, Ult_Prsa FLOAT NULL, fhaSal DATETIME NULL,
    factor_con NVARCHAR(255) NULL, Cve_Ingred NVARCHAR(255) NULL, RazonSocialProveedor NVARCHAR(255) NULL, RFCProveedor NVARCHAR(255) NULL, PrecioMinimo FLOAT NULL,
    PrecioMaximo FLOAT NULL, IEPS FLOAT NULL, AfectaExistencia NVARCHAR(255) NULL, AgrupadorSAT NVARCHAR(255) NULL, ClaveProdServ NVARCHAR(255) NULL,
    ClaveUnidad NVARCHAR(255) NULL, Descuento NVARCHAR(255) NULL, ValidaCtaContable INT NULL, CostoFijo INT NULL, CuentaCompaq INT NULL, Esrecurrente BIT NULL,
    impuesto_multid INT NULL);
IF OBJECT_ID('eProductTrabajador') IS NULL
CREATE TABLE eProductTrabajador (NUM_DOC INT NOT NULL PRIMARY KEY, CVE_ENC INT NULL, CVE_BLOQ INT NULL, FHA_ALTA DATETIME NULL, FHA_CAMBIO DATETIME NULL,
    USUARIO NVARCHAR(50) NULL, ULTIMOUSR NVARCHAR(50) NULL, ACTUALIZADO BIT NULL, NUMDOCPADRE INT NULL, BLQPADRE INT NULL, CONT_ENC INT NULL,
    Clave NVARCHAR(255) NULL, Descripcion NVARCHAR(1000) NULL, DescripcionLarga NVARCHAR(1000) NULL, IdCategoria INT NULL, ValorUnitario FLOAT NULL,
    Impuesto FLOAT NULL, IdMoneda INT NULL, CodigoProducto NVARCHAR(255) NULL, Medida NVARCHAR(255) NULL, CveCtaContable NVARCHAR(255) NULL,
    Empaque NVARCHAR(255) NULL, Agrupacion1 NVARCHAR(255) NULL, Agrupacion2 NVARCHAR(255) NULL, CanEmp FLOAT NULL, CanUM FLOAT NULL, CantidadMinima FLOAT NULL,
    CantidadMaxima FLOAT NULL, PrecioDeVenta2 FLOAT NULL, PrecioDeVenta3 FLOAT NULL, PrecioDeVenta4 FLOAT NULL, Peso FLOAT NULL, Impuestos NVARCHAR(255) NULL,
    Impuestos_multid INT NULL, Exis_TeorC FLOAT NULL, Exis_TeorU FLOAT NULL, Ult_Prec FLOAT NULL, fha_ent DATETIME NULL, Ult_Prsa FLOAT NULL, fhaSal DATETIME NULL,
    factor_con NVARCHAR(255) NULL, Cve_Ingred NVARCHAR(255) NULL, RazonSocialProveedor NVARCHAR(255) NULL, RFCProveedor NVARCHAR(255) NULL, PrecioMinimo FLOAT NULL,
    PrecioMaximo FLOAT NULL, IEPS FLOAT NULL, AfectaExistencia NVARCHAR(255) NULL, AgrupadorSAT NVARCHAR(255) NULL, ClaveProdServ NVARCHAR(255) NULL,
    ClaveUnidad NVARCHAR(255) NULL, Descuento NVARCHAR(255) NULL, ValidaCtaContable INT NULL, CostoFijo INT NULL, CuentaCompaq INT NULL, Esrecurrente BIT NULL,
    impuesto_multid INT NULL);
GO
EXEC dbo.usp_RegistraPlantilla 'eClient';
EXEC dbo.usp_RegistraPlantilla 'eSupplier';
EXEC dbo.usp_RegistraPlantilla 'eEmployee';
EXEC dbo.usp_RegistraPlantilla 'eProduct';
EXEC dbo.usp_RegistraPlantilla 'eProductSupplier';
EXEC dbo.usp_RegistraPlantilla 'eProductTrabajador';

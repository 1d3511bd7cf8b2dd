-- The SAT electronic accounting (Contabilidad Electrónica 1.3): trial balances (book Aud_BalanzaComprobacion) and
-- charts of accounts (book Aud_CatalogoCuenta), one record per year and month, their accounts in the detail.
EXEC dbo.usp_RegistraBook 'Aud_BalanzaComprobacion', 'Aud_BalanzaComprobacion', 'Aud_BalanzaComprobacion_DET';
EXEC dbo.usp_RegistraBook 'Aud_CatalogoCuenta', 'Aud_CatalogoCuenta', 'Aud_CatalogoCuenta_DET';
GO
IF OBJECT_ID('Aud_BalanzaComprobacion') IS NULL
CREATE TABLE Aud_BalanzaComprobacion (NUM_DOC INT NOT NULL PRIMARY KEY, AnioSAT FLOAT NULL, MesSAT NVARCHAR(255) NULL, TipoEnvio NVARCHAR(50) NULL,
    RFC NVARCHAR(20) NULL, [Version] NVARCHAR(50) NULL, noCertificado NVARCHAR(4000) NULL, Certificado NVARCHAR(4000) NULL, Sello NVARCHAR(4000) NULL, XMLSAT NVARCHAR(MAX) NULL);
GO
IF OBJECT_ID('Aud_BalanzaComprobacion_DET') IS NULL
CREATE TABLE Aud_BalanzaComprobacion_DET (IDDET INT IDENTITY(1,1) NOT NULL PRIMARY KEY, NUM_DOC INT NOT NULL, NumCta NVARCHAR(255) NULL,
    SaldoIni FLOAT NULL, Debe FLOAT NULL, Haber FLOAT NULL, SaldoFin FLOAT NULL);
GO
IF OBJECT_ID('Aud_CatalogoCuenta') IS NULL
CREATE TABLE Aud_CatalogoCuenta (NUM_DOC INT NOT NULL PRIMARY KEY, AnioSAT FLOAT NULL, MesSAT NVARCHAR(255) NULL, RFC NVARCHAR(20) NULL,
    [Version] NVARCHAR(50) NULL, noCertificado NVARCHAR(4000) NULL, Certificado NVARCHAR(4000) NULL, Sello NVARCHAR(4000) NULL, XMLSAT NVARCHAR(MAX) NULL);
GO
IF OBJECT_ID('Aud_CatalogoCuenta_DET') IS NULL
CREATE TABLE Aud_CatalogoCuenta_DET (IDDET INT IDENTITY(1,1) NOT NULL PRIMARY KEY, NUM_DOC INT NOT NULL, CodAgrup NVARCHAR(255) NULL,
    [Desc] NVARCHAR(255) NULL, Natur NVARCHAR(255) NULL, Nivel FLOAT NULL, NumCta NVARCHAR(255) NULL, SubCtaDe NVARCHAR(255) NULL);
GO

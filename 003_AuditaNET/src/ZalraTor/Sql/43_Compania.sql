-- The company of the installation (CoreFoundation book Compania): its RFC tells issued CFDI (Clientes) from received ones.
EXEC dbo.usp_RegistraBook 'Compania', 'Compania';
GO
IF OBJECT_ID('Compania') IS NULL
CREATE TABLE Compania ([NUM_DOC] INT NOT NULL PRIMARY KEY, [Rfc] NVARCHAR(13) NULL, [RazonSocial] NVARCHAR(255) NULL);

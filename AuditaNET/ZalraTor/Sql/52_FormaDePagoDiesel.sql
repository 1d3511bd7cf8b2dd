-- The diesel payment methods (book FormaDePagoDiesel, CLS_FormaDePagoDiesel_Info): Clave and Descripcion.
EXEC dbo.usp_RegistraBook 'FormaDePagoDiesel', 'FormaDePagoDiesel';
GO
IF OBJECT_ID('FormaDePagoDiesel') IS NULL
CREATE TABLE FormaDePagoDiesel (NUM_DOC INT NOT NULL PRIMARY KEY, Clave NVARCHAR(255) NULL, Descripcion NVARCHAR(250) NULL);
GO

INSERT INTO tblManufacturer (Manufacturer_ID, Name) VALUES (1, 'Toyota'), (2, 'Ford');
INSERT INTO tblModel (Model_ID, Name) VALUES (1, 'Corolla'), (2, 'Focus');
INSERT INTO tblVehicle (Manufacturer_ID, Model_ID) VALUES (1, 1), (2, 2);
INSERT INTO tblClient (First_Name, Last_Name) VALUES ('Anna', 'Smith'), ('Ben', 'Jones');
